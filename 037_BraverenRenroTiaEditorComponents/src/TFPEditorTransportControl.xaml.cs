/*
 * Code-behind for a Grid-based XAML control that only loads its markup in the constructor.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for TFPEditorTransportControl.xaml
    /// </summary>
    public partial class TFPEditorTransportControl : Grid {
        public TFPEditorTransportControl() {
            InitializeComponent();
        }
    }
}
