using System.Windows;


using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Tree view whose item containers are TagTreeViewItem instead of the default item type.
    /// </summary>
    public class TagTreeView : BraverenTreeView
    {
        /// <summary>
        /// Overrides a method providing the framework with a container for displaying the actual items. 
        /// Uses our specialized TreeViewItem. 
        /// </summary>
        /// <returns></returns>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TagTreeViewItem();
        }
    }
}
