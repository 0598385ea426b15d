/*
 * Code-behind for the editor navigation bar; the home button shuts down the root editor of the
 * line shown in EditingLineHolder.
 */
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.ElrenoServices;

namespace DesktopNS
{
    public partial class EditorNavControl : UserControl
    {
        public EditorNavControl()
        {
            InitializeComponent();
        }

        private void OnHomeClicked(object o, System.Windows.RoutedEventArgs e)
        {
            // Does nothing when the holder is empty; its child is expected to be an
            // EditorLineControl bound to an EditorLine.
            if(EditingLineHolder.Child != null)
                ((EditingLineHolder.Child as EditorLineControl).DataContext as EditorLine).Root.Shutdown();
        }
    }
}
