using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    /// <summary>
    /// The control of a DVDInlayView: the player layer with the menu overlay layer over it.
    /// </summary>
    public partial class DVDMenuInlay : UserControl
    {
        public DVDMenuInlay()
        {
            InitializeComponent();
        }
    }
}
