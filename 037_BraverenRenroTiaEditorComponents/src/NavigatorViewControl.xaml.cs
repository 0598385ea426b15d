/*
 * Code-behind that only loads the markup; NavigatorView assigns DataContext and the navigator
 * flags after construction.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for NavigatorView.xaml
    /// </summary>
    public partial class NavigatorViewControl : UserControl
    {
        public NavigatorViewControl()
        {
            InitializeComponent();
        }
    }
}
