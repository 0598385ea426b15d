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
        /// Whether the tree's tags can be checked (false for a tree that only lists them).
        /// </summary>
        public static readonly DependencyProperty IsCheckableProperty =
            DependencyProperty.Register("IsCheckable", typeof(bool), typeof(TagTreeView), new PropertyMetadata(true));

        public bool IsCheckable
        {
            get { return (bool)GetValue(IsCheckableProperty); }
            set { SetValue(IsCheckableProperty, value); }
        }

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
