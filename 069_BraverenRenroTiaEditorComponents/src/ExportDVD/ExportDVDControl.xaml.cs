using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// Interaction logic for ExportDVDControl.xaml: the disc writer, target size and disc name of
    /// a disc export, with the target drive view below them.
    /// </summary>
    public partial class ExportDVDControl : UserControl
    {
        public ExportDVDControl()
        {
            InitializeComponent();
        }
    }
}
