using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Smart
{
    /// <summary>
    /// Finds the item containers of an ItemsControl and where a point falls on one of them.
    /// </summary>
    public static class ItemsControlHelper
    {
        /// <summary>
        /// True when the panel that holds the container lays its items out from top to bottom.
        /// </summary>
        public static bool HasVerticalOrientation(FrameworkElement itemContainer)
        {
            if (itemContainer == null)
            {
                return true;
            }
            DependencyObject panel = VisualTreeHelper.GetParent(itemContainer);
            StackPanel stackPanel = panel as StackPanel;
            if (stackPanel != null)
            {
                return stackPanel.Orientation == Orientation.Vertical;
            }
            WrapPanel wrapPanel = panel as WrapPanel;
            if (wrapPanel != null)
            {
                return wrapPanel.Orientation == Orientation.Vertical;
            }
            VirtualizingStackPanel virtualizingPanel = panel as VirtualizingStackPanel;
            if (virtualizingPanel != null)
            {
                return virtualizingPanel.Orientation == Orientation.Vertical;
            }
            return true;
        }

        /// <summary>
        /// The container of the items control that holds the given element, or null.
        /// </summary>
        public static FrameworkElement GetItemContainer(ItemsControl itemsControl, Visual element)
        {
            DependencyObject current = element;
            while (current != null && current != itemsControl)
            {
                if (itemsControl.ItemContainerGenerator.IndexFromContainer(current) >= 0)
                {
                    return current as FrameworkElement;
                }
                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// True when the point (relative to the container) lies in its first half, along the
        /// direction in which the items are laid out.
        /// </summary>
        public static bool IsInFirstHalf(FrameworkElement container, Point point, bool hasVerticalOrientation)
        {
            if (hasVerticalOrientation)
            {
                return point.Y < container.ActualHeight / 2;
            }
            return point.X < container.ActualWidth / 2;
        }
    }
}
