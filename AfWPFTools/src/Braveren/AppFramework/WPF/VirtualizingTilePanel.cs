using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Lays the containers of its items out in rows of tiles of ChildSize. A container's
    /// DataContext is what UpdateChildDataContextOverride makes of its item, so subclasses can
    /// keep a view model per item and reuse it when the items change.
    /// </summary>
    public class VirtualizingTilePanel : VirtualizingPanel
    {
        /// <summary>
        /// What a group header of a grouped tile view shows.
        /// </summary>
        public class GroupLayoutInfo
        {
            public object GroupKey { get; set; }

            public string GroupName { get; set; }

            /// <summary>
            /// The position of the group's first item among all items.
            /// </summary>
            public int Index { get; set; }

            public int ItemCount { get; set; }

            public int SelectedCount { get; set; }

            public bool IsCollapsed { get; set; }

            public Size HeaderSize { get; set; }

            public double HeaderSpace { get; set; }

            public double VerticalOffset { get; set; }
        }

        private IList _items;
        private readonly List<FrameworkElement> _containers = new List<FrameworkElement>();
        private Size _childSize = new Size(100, 100);

        public VirtualizingTilePanel()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        public IList Items
        {
            get { return _items; }
            set
            {
                INotifyCollectionChanged old = _items as INotifyCollectionChanged;
                if (old != null)
                {
                    old.CollectionChanged -= OnItemsChanged;
                }
                _items = value;
                INotifyCollectionChanged notifier = _items as INotifyCollectionChanged;
                if (notifier != null)
                {
                    notifier.CollectionChanged += OnItemsChanged;
                }
                UpdateContainers();
            }
        }

        /// <summary>
        /// Where the panel puts the containers it no longer needs and takes containers from before
        /// it makes new ones; null: none is kept.
        /// </summary>
        public IFrameworkElementPool FrameworkElementPool { get; set; }

        public Size ChildSize
        {
            get { return _childSize; }
            set
            {
                _childSize = value;
                InvalidateMeasure();
            }
        }

        public double ColumnWidth
        {
            get { return _childSize.Width; }
        }

        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Makes the element that shows an item.
        /// </summary>
        protected virtual FrameworkElement CreateContainerFromItemOverride(object panelItem)
        {
            return new ContentControl();
        }

        /// <summary>
        /// Gives a subclass the chance to put something else than the item into the container's
        /// DataContext; true with overridenItem set does so.
        /// </summary>
        protected virtual bool UpdateChildDataContextOverride(object oldItem, object newItem, out object overridenItem)
        {
            overridenItem = null;
            return false;
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateContainers();
        }

        private void UpdateContainers()
        {
            int count = _items != null ? _items.Count : 0;
            while (_containers.Count > count)
            {
                FrameworkElement container = _containers[_containers.Count - 1];
                SetItem(container, null);
                _containers.RemoveAt(_containers.Count - 1);
                RemoveInternalChildRange(InternalChildren.Count - 1, 1);
                if (FrameworkElementPool != null)
                {
                    FrameworkElementPool.AddElement(container);
                }
            }
            for (int i = 0; i < count; i++)
            {
                if (i == _containers.Count)
                {
                    FrameworkElement container = FrameworkElementPool != null ? FrameworkElementPool.NextElement : null;
                    if (container == null)
                    {
                        container = CreateContainerFromItemOverride(_items[i]);
                    }
                    _containers.Add(container);
                    AddInternalChild(container);
                }
                SetItem(_containers[i], _items[i]);
            }
            InvalidateMeasure();
        }

        private void SetItem(FrameworkElement container, object item)
        {
            object overriden;
            if (UpdateChildDataContextOverride(container.DataContext, item, out overriden))
            {
                container.DataContext = overriden;
            }
            else
            {
                container.DataContext = item;
            }
        }

        /// <summary>
        /// How many tiles fit side by side in the width; at least one.
        /// </summary>
        public int CalculateChildrenPerRow(double width)
        {
            if (_childSize.Width <= 0 || double.IsInfinity(width))
            {
                return Math.Max(1, _items != null ? _items.Count : 1);
            }
            return Math.Max(1, (int)Math.Floor(width / _childSize.Width));
        }

        /// <summary>
        /// How many tiles fit side by side at the panel's present width.
        /// </summary>
        public int ChildrenPerRow
        {
            get { return CalculateChildrenPerRow(RenderSize.Width); }
        }

        /// <summary>
        /// The tile width with which itemsPerRow tiles fill the panel's present width.
        /// </summary>
        public double GetChildWidthToFit(int itemsPerRow)
        {
            return RenderSize.Width / Math.Max(1, itemsPerRow);
        }

        /// <summary>
        /// Drops every realized container and makes the items' containers again; with discard the
        /// dropped ones are not handed back to FrameworkElementPool.
        /// </summary>
        public void PurgeContainers(bool discard)
        {
            while (_containers.Count > 0)
            {
                FrameworkElement container = _containers[_containers.Count - 1];
                SetItem(container, null);
                _containers.RemoveAt(_containers.Count - 1);
                if (!discard && FrameworkElementPool != null)
                {
                    FrameworkElementPool.AddElement(container);
                }
            }
            RemoveInternalChildRange(0, InternalChildren.Count);
            UpdateContainers();
        }

        /// <summary>
        /// The item count filled up to whole rows.
        /// </summary>
        public int GetPaddedItemsCount()
        {
            int count = _items != null ? _items.Count : 0;
            int perRow = CalculateChildrenPerRow(RenderSize.Width);
            return (count + perRow - 1) / perRow * perRow;
        }

        private Rect RectAt(int index, int perRow)
        {
            return new Rect((index % perRow) * _childSize.Width, (index / perRow) * _childSize.Height, _childSize.Width, _childSize.Height);
        }

        /// <summary>
        /// The tile of the item; empty when the item is not shown.
        /// </summary>
        public Rect GetItemRect(object item)
        {
            int index = _items != null ? _items.IndexOf(item) : -1;
            return index < 0 ? Rect.Empty : RectAt(index, CalculateChildrenPerRow(RenderSize.Width));
        }

        /// <summary>
        /// The tile of the item with the room around it up to the next tiles.
        /// </summary>
        public Rect GetItemRealm(object item)
        {
            Rect rect = GetItemRect(item);
            if (rect.IsEmpty)
            {
                return rect;
            }
            int perRow = CalculateChildrenPerRow(RenderSize.Width);
            double spare = Math.Max(0, RenderSize.Width - perRow * _childSize.Width) / perRow;
            return new Rect(rect.X, rect.Y, rect.Width + spare, rect.Height);
        }

        public IEnumerable<object> GetItemsInRect(Rect rect)
        {
            List<object> found = new List<object>();
            int count = _items != null ? _items.Count : 0;
            int perRow = CalculateChildrenPerRow(RenderSize.Width);
            for (int i = 0; i < count; i++)
            {
                if (RectAt(i, perRow).IntersectsWith(rect))
                {
                    found.Add(_items[i]);
                }
            }
            return found;
        }

        /// <summary>
        /// The item whose tile centre is nearest the point; null without items.
        /// </summary>
        public object GetItemClosestToPoint(Point point)
        {
            object closest = null;
            double best = double.MaxValue;
            int count = _items != null ? _items.Count : 0;
            int perRow = CalculateChildrenPerRow(RenderSize.Width);
            for (int i = 0; i < count; i++)
            {
                Rect r = RectAt(i, perRow);
                Vector d = point - new Point(r.X + r.Width / 2, r.Y + r.Height / 2);
                if (d.LengthSquared < best)
                {
                    best = d.LengthSquared;
                    closest = _items[i];
                }
            }
            return closest;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            int perRow = CalculateChildrenPerRow(availableSize.Width);
            foreach (FrameworkElement container in _containers)
            {
                container.Measure(_childSize);
            }
            int rows = (_containers.Count + perRow - 1) / perRow;
            double width = double.IsInfinity(availableSize.Width) ? perRow * _childSize.Width : availableSize.Width;
            return new Size(width, rows * _childSize.Height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            int perRow = CalculateChildrenPerRow(finalSize.Width);
            for (int i = 0; i < _containers.Count; i++)
            {
                _containers[i].Arrange(RectAt(i, perRow));
            }
            return finalSize;
        }
    }
}
