/*
 * Hosts the path position editor markup and passes an applied point list on to its view.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// PathPositionEditorControl.xaml 的交互逻辑
    /// </summary>
    public partial class PathPositionEditorControl : UserControl
    {
        public PathPositionEditorControl()
        {
            InitializeComponent();
        }

        public void Apply(PathPointCollection pointList)
        {
            // Does nothing when the DataContext is not a PathPositionEditorView.
            PathPositionEditorView view = DataContext as PathPositionEditorView;
            if (view != null)
            {
                view.Apply(pointList);
            }
        }
    }
}
