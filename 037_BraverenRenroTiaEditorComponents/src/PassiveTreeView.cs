using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// This TreeViewItem implementation prevents selection by mouse
    /// -- it will still show the hover and keeps its style.
    /// </summary>
    public class PassiveTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// Skipping the base call bypasses the item's own selection and focus on left click, while
        /// hover styling stays. Only the left-button-down path is overridden.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // prevent selection via mouse left button down
        }

        /// <summary>
        /// Child containers must also be PassiveTreeViewItem, or nested levels would become
        /// selectable by mouse.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PassiveTreeViewItem();
        }
    }

    /// <summary>
    /// This TreeView implementation prevents any selection by preventing
    /// selection of any item.
    /// </summary>
    public class PassiveTreeView : TreeView
    {
        /// <summary>
        /// Every top-level item gets the passive container, so no level uses a plain TreeViewItem.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new PassiveTreeViewItem();
        }
    }
}
