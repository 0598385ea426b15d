/*
 * Code-behind for a XAML user control in the export progress area whose constructor only loads its
 * markup through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Braveren.RenroTia.EditorComponents.Export.ExportProgress
{
    /// <summary>
    /// Interaction logic for ExportPreviewControl.xaml
    /// </summary>
    public partial class ExportPreviewControl : UserControl
    {
        public ExportPreviewControl()
        {
            InitializeComponent();
        }
    }
}
