/*
 * Code-behind for one entry in the editor line; clicking it closes every editor nested under that
 * entry's model while keeping the entry's own editor open.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Braveren.AppFramework.WPF;

namespace DesktopNS
{
    /// <summary>
    /// Interaction logic for EditorLineItem.xaml
    /// </summary>
    public partial class EditorLineItem : UserControl
    {
        public EditorLineItem()
        {
            InitializeComponent();
        }

        private void editor_Click(object sender, RoutedEventArgs e)
        {
            EditorLineDocument lineDoc = this.DataContext as EditorLineDocument;
            // The result is ignored; a refused shutdown simply leaves the remaining editors open.
            lineDoc.ShutdownNestedEditors(lineDoc.Model, false);
        }
    }
}
