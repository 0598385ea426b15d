using System.Windows.Controls;

namespace Braveren.RenroTia.Export
{
    /// <summary>
    /// Interaction logic for ExportControl.xaml: the export editor's frame, which hosts the export
    /// components' view in mainContent.
    /// </summary>
    public partial class ExportControl : UserControl
    {
        public ExportControl()
        {
            InitializeComponent();
        }
    }
}
