using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.ExportMode
{
    /// <summary>
    /// Interaction logic for ExportModeControl
    /// </summary>
    public partial class ExportModeControl : UserControl
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExportModeControl()
        {
            // Loads the XAML; the control has an empty grid, so this view shows no content of its
            // own.
            InitializeComponent();
        }
    }
}
