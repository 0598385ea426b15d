using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Tree entry of the library's group trees; child containers are also GroupTreeViewItem.
    /// </summary>
    public class GroupTreeViewItem : TreeViewItem
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GroupTreeViewItem();
        }
    }
}
