/*
 * Code-behind for a selector whose items are bound to EditorLine objects. Its close button shuts
 * down the whole chain under the line's root editor. Pressing on an editor entry activates that
 * line.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace DesktopNS
{
    /// <summary>
    /// Interaction logic for EditingLineSelector.xaml
    /// </summary>
    public partial class EditingLineSelector : UserControl
    {
        public EditingLineSelector()
        {
            InitializeComponent();
        }

        private void btCloseEditor_Click(object sender, RoutedEventArgs e)
        {
            // MainDocument[0] is the line's root editor; passing true shuts the root itself down
            // after all of its nested editors.
            EditorLine editorLine = (sender as FrameworkElement).DataContext as EditorLine;
            editorLine.MainDocument[0].ShutdownNestedEditors(editorLine.MainDocument[0].Model, true);
        }

        private void tbEditor_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            EditorLine editorLine = (sender as FrameworkElement).DataContext as EditorLine;
            // Activate only raises OnActivate; the subscriber decides what becomes active.
            editorLine.Activate();
        }



    }
}
