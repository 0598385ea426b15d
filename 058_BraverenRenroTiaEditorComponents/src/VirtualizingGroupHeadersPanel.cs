using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Lays out group headers at offsets supplied by the group models and keeps one header floating
    /// at the top of the viewport.
    /// </summary>
    class VirtualizingGroupHeadersPanel : VirtualizingPanelBase
    {
        private class LayoutInfo
        {
            public double VerticalOffset;
            public double Height;

            public LayoutInfo(double verticalOffset, double height)
            {
                VerticalOffset = verticalOffset;
                Height = height;
            }
        }

        /// <summary>
        /// One entry per item, in item order; rebuilt whenever the items change.
        /// </summary>
        List<LayoutInfo> _layoutInfo;

        /// <summary>
        /// Index of the header drawn at the viewport top instead of at its layout offset.
        /// </summary>
        int _floatingGroupIndex;

        public VirtualizingGroupHeadersPanel()
        {
            _layoutInfo = new List<LayoutInfo>();
        }

        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();
            UpdateLayoutInfo();
        }

        protected override void OnItemsCollectionChanged(object sender, NotifyBraverenCollectionChangedEventArgs e)
        {
            base.OnItemsCollectionChanged(sender, e);
            UpdateLayoutInfo();
        }

        public void InvalidateLayout()
        {
            UpdateLayoutInfo();
        }

        protected override int GetMaintenanceContainersCount()
        {
            // No extra containers are kept beyond the visible range.
            return 0;
        }

        protected override bool UpdateChildDataContextOverride(object oldItem, object newItem, out object overridenItem)
        {
            var newItemModel = newItem as IGroupHeaderModel;
            var oldItemModel = oldItem as IGroupHeaderModel;
            if (oldItemModel != null)
            {
                // Keeps the existing model and its UI, copying the new values into it.
                if (newItemModel != null)
                {
                    // new item actually means that The width of the group header changed.
                    // In this situation we don't want to re-create the UI so we can just
                    // copy the info.
                    oldItemModel.CopyFrom(newItemModel);
                    overridenItem = oldItemModel;
                }
                else
                {
                    // The old model is shut down because its container is losing its item.
                    oldItemModel.Shutdown();
                    overridenItem = null;
                }
            }
            else
            {
                if (newItemModel != null)
                {
                    // A clone is stored so later CopyFrom calls change the clone and not the
                    // incoming model.
                    overridenItem = ((ICloneable)newItemModel).Clone();
                }
                else
                {
                    overridenItem = null;
                    // No old and no new header model: nothing is overridden.
                    return false;
                }
            }
            return true;
        }
        

        protected override Size MeasureOverride(Size availableSize)
        {
            if (this.Items.Count == 0)
                return new Size(0, 0);

            foreach (FrameworkElement child in this.InternalChildren)
            {
                if (child.Visibility == Visibility.Visible)
                    child.Measure(availableSize);
            }

            // Height of the content is the bottom of the last header.
            double panelHeight = _layoutInfo[_layoutInfo.Count - 1].VerticalOffset + _layoutInfo[_layoutInfo.Count - 1].Height;
            // An explicit Height wins; otherwise the content height is clamped between MinHeight
            // and MaxHeight.
            return new Size(availableSize.Width, Double.IsNaN((double)Height) ? Math.Max(MinHeight, Math.Min(MaxHeight, panelHeight)) : Height);
        }

        private void UpdateLayoutInfo()
        {
            // Rebuilt from scratch so the entries always match the item count and order.
            _layoutInfo.Clear();

            foreach (IGroupHeaderModel item in Items)
            {
                _layoutInfo.Add(new LayoutInfo(item.GetVerticalOffset(), item.GetHeaderSpacing()));
            }

            UpdateFloatingGroupIndex();
        }

        private void UpdateFloatingGroupIndex()
        {
            // With no viewport yet the first group floats.
            _floatingGroupIndex = ViewportRect.IsEmpty ? 0 : GetGroupIndexFromOffset(ViewportRect.Top);
        }

        protected override void OnViewportChanged(Rect viewportRect)
        {
            UpdateFloatingGroupIndex();
        }

        /// <summary>
        /// Gets the offset of the floating group header.
        /// Most of the time the offset will be viewportRect.Top, however
        /// in case the next group header is close to overlap with the current
        /// group header this method will return the offset that will slide
        /// the current group header away.
        /// </summary>
        private double GetFloatingGroupHeaderOffset()
        {
            var floatingGroupHeader = Items[_floatingGroupIndex] as IGroupHeaderModel;
            // A collapsed group keeps its own layout offset and does not float.
            if (floatingGroupHeader.IsCollapsed)
            {
                // when a group is collapsed we want the dummy to display in the right
                // place regardless of the position of the next group or (if this is
                // the last group) the size of the viewport, so just return the regular
                // layout offset.
                return _layoutInfo[_floatingGroupIndex].VerticalOffset;
            }

            var excessDistance = 0d;
            if (Items.Count > _floatingGroupIndex + 1)
            {
                // if the next group header offset start getting into the space that
                // the current group header needs then we "slide" it away by setting a
                // positive excessDistance variable.
                var nextGroupInfo = _layoutInfo[_floatingGroupIndex + 1];
                // Example: next header at 120 with height 30 and viewport top 100 gives
                // 30-(120-100)=10, so the floating header is drawn at 90.
                excessDistance = Math.Max(0, nextGroupInfo.Height - (nextGroupInfo.VerticalOffset - ViewportRect.Top));
            }
            return ViewportRect.Top - excessDistance;
        }

        protected override Rect OnGetInternalItemRect(UIElement container, int itemIndex)
        {
            // Only the floating header ignores its layout offset; every other item sits at its
            // stored offset.
            var offset = itemIndex == _floatingGroupIndex ? GetFloatingGroupHeaderOffset() : _layoutInfo[itemIndex].VerticalOffset;
            return new Rect(0, offset, ActualWidth, _layoutInfo[itemIndex].Height);
        }

        protected override bool CalculateVisibleItemsRange(Rect panelRect, Rect viewportRect, out int firstVisibleItemIndex, out int lastVisibleItemIndex, out IList<int> itemsNotToSkip)
        {
            if (viewportRect.IsEmpty)
            {
                firstVisibleItemIndex = -1;
                lastVisibleItemIndex = -1;
                itemsNotToSkip = null;
                return false;
            }

            // Every header from the one at the top to the one at the bottom of the viewport is
            // realized, including the floating one.
            firstVisibleItemIndex = GetGroupIndexFromOffset(viewportRect.Top);
            lastVisibleItemIndex = GetGroupIndexFromOffset(viewportRect.Bottom);
           
            itemsNotToSkip = new List<int>();

            // every group header in the visible range has to be prepared
            for (int index = firstVisibleItemIndex; index <= lastVisibleItemIndex; index++)
            {
                itemsNotToSkip.Add(index);
            }

            return true;
        }

        private int GetGroupIndexFromOffset(double offset)
        {
            int minIndex = 0;
            int maxIndex = _layoutInfo.Count - 1;

            // Checked after reading Count-1, so an empty list returns 0.
            if (_layoutInfo.Count == 0)
                return 0;

            // Offsets above the first header map to the first group, offsets past the last
            // header's start map to the last group.
            if (offset <= _layoutInfo[minIndex].VerticalOffset)
                return minIndex;
            if (_layoutInfo[maxIndex].VerticalOffset <= offset)
                return maxIndex;

            // binary search
            for (int i = _layoutInfo.Count; i >= 0; i--)
            {
                int midIndex = (minIndex + maxIndex) / 2;

                if (offset < _layoutInfo[midIndex].VerticalOffset)
                {
                    maxIndex = midIndex;
                }
                else if (offset > _layoutInfo[midIndex].VerticalOffset
                    && offset >= _layoutInfo[midIndex + 1].VerticalOffset)
                {
                    minIndex = midIndex;
                }
                else
                {
                    return midIndex;
                }
            }

            // this shouldn't have been reached
            return 0;
        }
    }
}
