using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// The disc menu's transport bar: shows the nested transport view of its DVDMenuTransportView,
    /// which is its DataContext.
    /// </summary>
    public partial class DVDMenuTransportControl : UserControl
    {
        public DVDMenuTransportControl()
        {
            InitializeComponent();
        }
    }
}
