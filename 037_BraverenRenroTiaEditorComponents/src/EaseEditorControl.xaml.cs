/*
 * Hosts the ease curve editor's drawing surface. On load it switches the draw tool to freehand.
 * Apply passes an edited point list to the EaseEditorView set as DataContext, and does nothing
 * when none is set.
 */
using System.Windows;
using System.Windows.Controls;



namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// EaseEditorControl.xaml 的交互逻辑
    /// </summary>
    public partial class EaseEditorControl : UserControl
    {
        public EaseEditorControl()
        {
            InitializeComponent();
        }

        public void Apply(PathPointCollection pointList)
        {
            EaseEditorView v = DataContext as EaseEditorView;
            if (v != null)
            {
                v.Apply(pointList);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.drawTool.ToolSelector = PathToolType.Freehand;
        }
    }
}
