using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat
{
    /// <summary>
    /// Interaction logic for PresetFormatControl
    /// </summary>
    public partial class PresetFormatControl : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public PresetFormatControl()
        {
            // Builds the named parts (PresetDetails, settingsView, descriptionGrid,
            // settingviewgrid) that PresetFormatView reaches into directly, so it must run before
            // Initialize uses them.
            InitializeComponent();
        }
    }
}
