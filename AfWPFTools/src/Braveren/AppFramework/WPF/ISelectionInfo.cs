/*
 * The queries a SelectionAdorner makes of the control that owns the selectable items: all items,
 * the items between two points, the items inside a rectangle, the items hit by a test, and the
 * step from one item to another.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// What a SelectionAdorner asks of the control whose items it selects.
    /// </summary>
    public interface ISelectionInfo<TElement, TItem>
    {
        IEnumerable<TItem> GetAllItems();

        IEnumerable<TItem> GetItemsInRange(TElement beginElement, TItem beginItem, TElement endElement, TItem endItem);

        IEnumerable<TItem> GetItemsInRect(Rect rect);

        IEnumerable<TItem> GetSelectableItems(TElement testElement, HitTestParameters adornedParam, HitTestParameters hitParam);

        /// <summary>
        /// The element and item reached are returned through the out parameters.
        /// </summary>
        void Navigate(TElement originElement, TItem originItem, SelectionAdornerNavigationPoint nav, object param, out TElement visual, out TItem item);
    }
}
