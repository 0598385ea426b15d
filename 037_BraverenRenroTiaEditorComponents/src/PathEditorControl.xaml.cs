/*
 * Hosts the path editor frame. Its state button closes the editor by asking the PathEditorView in
 * DataContext to hide it, and does nothing without one.
 */
using System.Windows;
using System.Windows.Controls;



namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// PathEditorControl.xaml 的交互逻辑
    /// </summary>
    public partial class PathEditorControl : UserControl
    {
        public PathEditorControl()
        {
            InitializeComponent();
        }

        private void StateButton_Click(object sender, RoutedEventArgs e)
        {
            PathEditorView v = DataContext as PathEditorView;
            if (v != null)
            {
                v.ClosePathEditor();
            }
        }
    }
}
