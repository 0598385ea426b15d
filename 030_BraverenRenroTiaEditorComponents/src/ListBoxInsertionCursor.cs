using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Smart
{
    /// <summary>
    /// This class keeps track of the insertion point by painting an insertion adorner.
    /// </summary>
    public class ListBoxInsertionCursor
    {
        /// <summary>
        /// Holds the target list and the insertion index derived from the last drag-over. An index
        /// of -1 means there is no drop position.
        /// </summary>
        private readonly ItemsControl _targetItemsControl;

        private FrameworkElement _targetItemContainer;
        private bool _isInFirstHalf;
        private bool _hasVerticalOrientation;
        private ListBoxInsertionAdorner listBoxInsertionAdorner;

        public int InsertionIndex { get; private set; }

        public ListBoxInsertionCursor(ItemsControl targetItemsControl)
        {
            _targetItemsControl = targetItemsControl;
            // Stays -1 until the first drag-over; Clear sets it back.
            InsertionIndex = -1;
        }

        /// <summary>
        /// Handles the given DragEventArgs by calculating the index of the current insertion cursor.
        /// A value of -1 (None) is possible if no container items are found.
        /// </summary>
        /// <param name="e"></param>
        public void DragOverHandler(DragEventArgs e)
        {
            // Must run first, because creating the adorner reads the container, orientation and
            // half that this call sets.
            DecideDropTarget(e);

            // Created once per drag; later drag-overs only update which half is shown. If no
            // container was found, creation is tried again on the next drag-over.
            if (listBoxInsertionAdorner == null)
                CreateInsertionAdorner();

            UpdateInsertionAdornerPosition();
        }

        /// <summary>
        /// Reset index and remove adorner if still in place.
        /// </summary>
        public void Clear()
        {
            InsertionIndex = -1;
            RemoveInsertionAdorner();
        }

        /// <summary>
        /// Create and show the CursorAdorner on the current target item container.
        /// </summary>
        private void CreateInsertionAdorner()
        {
            if (_targetItemContainer != null)
            {
                AdornerLayer layer = AdornerLayer.GetAdornerLayer(_targetItemContainer);
                listBoxInsertionAdorner = new ListBoxInsertionAdorner(_hasVerticalOrientation, _isInFirstHalf, _targetItemContainer, layer);
            }
        }

        /// <summary>
        /// Update position of the CursorAdorner.
        /// </summary>
        private void UpdateInsertionAdornerPosition()
        {
            if (listBoxInsertionAdorner != null)
            {
                listBoxInsertionAdorner.IsInFirstHalf = _isInFirstHalf;
                listBoxInsertionAdorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// Remove CursorAdorner from current actual Adorner Layer.
        /// </summary>
        private void RemoveInsertionAdorner()
        {
            if (listBoxInsertionAdorner != null)
            {
                listBoxInsertionAdorner.Detach();
                // Nulled so that the next drag-over builds a new adorner rather than reusing a
                // detached one.
                listBoxInsertionAdorner = null;
            }
        }

        /// <summary>
        /// Calculates the item index, the adorner is nearest to.
        /// </summary>
        /// <param name="e"></param>
        private void DecideDropTarget(DragEventArgs e)
        {
            // Reset up front so every path leaves a defined index.
            InsertionIndex = -1;

            var targetItemCount = _targetItemsControl.Items.Count;

            object draggedItem = null;

            if (IsDropDataTypeAllowed(draggedItem))
            {
                // The DataContext of an ItemContainer is the item itself.
                // So the ItemContainer is basically the "group" item.
                // The InsertionIndex is defined as a result of the "Position" of the cursor relative to this group item
                // as a decision whether the cursor has been in the first half or after the half of the group item.
                // That first half or second half gets also visualized by the insertion adorner.

                if (targetItemCount > 0)
                {
                    // sample as in GetItemContainer: http://msdn.microsoft.com/en-us/library/system.windows.controls.itemcontainergenerator.itemfromcontainer.aspx
                    _hasVerticalOrientation = (ItemsControlHelper.HasVerticalOrientation(
                        _targetItemsControl.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement));

                    // Orientation is taken from the first container only, so all items are assumed
                    // to share one layout direction.
                    _targetItemContainer = ItemsControlHelper.GetItemContainer(
                            _targetItemsControl, e.OriginalSource as Visual);

                    if (_targetItemContainer != null)
                    {
                        Point pos = e.GetPosition(_targetItemContainer);
                        _isInFirstHalf = ItemsControlHelper.IsInFirstHalf(_targetItemContainer, pos, _hasVerticalOrientation);

                        // Pointer over the container at index 2: first half gives 2 (insert before
                        // it), second half gives 3 (insert after it).
                        InsertionIndex = _targetItemsControl.ItemContainerGenerator.IndexFromContainer(_targetItemContainer);

                        if (!_isInFirstHalf)
                            InsertionIndex++;
                    }
                    else
                    {
                        // Can happen that container is null if outside from items. E.g. when an item container is deleted: 
                        // Then add to the end.
                        _targetItemContainer = _targetItemsControl.ItemContainerGenerator.ContainerFromIndex(targetItemCount - 1) as FrameworkElement;
                        // With 5 items the index becomes 5, so the drop appends. The adorner is
                        // drawn after the last container.
                        _isInFirstHalf = false;
                        InsertionIndex = targetItemCount;
                    }
                }
                else
                {
                    _targetItemContainer = null;
                    // An empty list always inserts at 0. There is no container, so no adorner is
                    // shown.
                    InsertionIndex = 0;
                }
            }
            else
            {
                _targetItemContainer = null;
                InsertionIndex = -1;

                // Tells the drag source that no drop is possible here.
                e.Effects = DragDropEffects.None;
            }
        }

        private bool IsDropDataTypeAllowed(object draggedItem)
        {
            var isDropDataTypeAllowed = true;

            return isDropDataTypeAllowed;
        }
    }
}
