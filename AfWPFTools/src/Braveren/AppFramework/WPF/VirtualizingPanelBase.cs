using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A panel that makes containers only for the items a subclass names visible in the viewport
    /// (the part of it its ScrollViewer shows) and places each where the subclass says. Containers
    /// that fall out of the range are kept, up to GetMaintenanceContainersCount, for the next
    /// items to show; a container's DataContext is what UpdateChildDataContextOverride makes of
    /// its item.
    /// </summary>
    public abstract class VirtualizingPanelBase : VirtualizingPanel
    {
        private IList _items;
        private readonly Dictionary<int, FrameworkElement> _realized = new Dictionary<int, FrameworkElement>();
        private readonly List<FrameworkElement> _spare = new List<FrameworkElement>();
        private ScrollViewer _scrollViewer;
        private Rect _viewportRect = Rect.Empty;
        private bool _itemsChanged;

        protected VirtualizingPanelBase()
        {
            Loaded += delegate { AttachScrollViewer(); };
            Unloaded += delegate { DetachScrollViewer(); };
        }

        public IList Items
        {
            get { return _items ?? (IList)new object[0]; }
            set
            {
                INotifyCollectionChanged old = _items as INotifyCollectionChanged;
                if (old != null)
                {
                    old.CollectionChanged -= OnCollectionChanged;
                }
                _items = value;
                INotifyCollectionChanged notifier = _items as INotifyCollectionChanged;
                if (notifier != null)
                {
                    notifier.CollectionChanged += OnCollectionChanged;
                }
                OnItemsChanged();
            }
        }

        /// <summary>
        /// The visible part of the panel in its own coordinates; empty until it is known.
        /// </summary>
        public Rect ViewportRect
        {
            get { return _viewportRect; }
        }

        /// <summary>
        /// The Items list was replaced.
        /// </summary>
        protected virtual void OnItemsChanged()
        {
            ItemsChanged();
        }

        /// <summary>
        /// Items were added, removed, replaced or moved in the Items list.
        /// </summary>
        protected virtual void OnItemsCollectionChanged(object sender, NotifyBraverenCollectionChangedEventArgs e)
        {
            ItemsChanged();
        }

        protected virtual void OnViewportChanged(Rect viewportRect)
        {
        }

        /// <summary>
        /// How many containers out of the visible range are kept for reuse.
        /// </summary>
        protected abstract int GetMaintenanceContainersCount();

        /// <summary>
        /// Where the container of the item lies in the panel.
        /// </summary>
        protected abstract Rect OnGetInternalItemRect(UIElement container, int itemIndex);

        /// <summary>
        /// The items to show: those from first to last, of them only the ones in itemsNotToSkip
        /// when it is given; false shows none.
        /// </summary>
        protected abstract bool CalculateVisibleItemsRange(Rect panelRect, Rect viewportRect, out int firstVisibleItemIndex, out int lastVisibleItemIndex, out IList<int> itemsNotToSkip);

        /// <summary>
        /// Gives a subclass the chance to put something else than the item into the container's
        /// DataContext; true with overridenItem set does so.
        /// </summary>
        protected virtual bool UpdateChildDataContextOverride(object oldItem, object newItem, out object overridenItem)
        {
            overridenItem = null;
            return false;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Realize(new Rect(finalSize));
            foreach (KeyValuePair<int, FrameworkElement> pair in _realized)
            {
                pair.Value.Arrange(OnGetInternalItemRect(pair.Value, pair.Key));
            }
            return finalSize;
        }

        private void Realize(Rect panelRect)
        {
            int first, last;
            IList<int> notToSkip;
            IList items = Items;
            HashSet<int> wanted = new HashSet<int>();
            if (CalculateVisibleItemsRange(panelRect, _viewportRect, out first, out last, out notToSkip))
            {
                HashSet<int> keep = notToSkip == null ? null : new HashSet<int>(notToSkip);
                for (int i = Math.Max(0, first); i <= last && i < items.Count; i++)
                {
                    if (keep == null || keep.Contains(i))
                    {
                        wanted.Add(i);
                    }
                }
            }
            foreach (int index in new List<int>(_realized.Keys))
            {
                if (!wanted.Contains(index))
                {
                    Release(index);
                }
            }
            foreach (int index in wanted)
            {
                if (_realized.ContainsKey(index))
                {
                    if (_itemsChanged)
                    {
                        SetItem(_realized[index], items[index]);
                    }
                }
                else
                {
                    FrameworkElement container;
                    if (_spare.Count > 0)
                    {
                        container = _spare[_spare.Count - 1];
                        _spare.RemoveAt(_spare.Count - 1);
                        container.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        container = new ContentControl();
                        AddInternalChild(container);
                    }
                    SetItem(container, items[index]);
                    _realized[index] = container;
                    container.Measure(panelRect.Size);
                }
            }
            _itemsChanged = false;
        }

        private void Release(int index)
        {
            FrameworkElement container = _realized[index];
            _realized.Remove(index);
            SetItem(container, null);
            if (_spare.Count < GetMaintenanceContainersCount())
            {
                container.Visibility = Visibility.Collapsed;
                _spare.Add(container);
            }
            else
            {
                RemoveInternalChildRange(InternalChildren.IndexOf(container), 1);
            }
        }

        /// <summary>
        /// Indexes may have shifted: at the next layout every kept container takes the item now at
        /// its index.
        /// </summary>
        private void ItemsChanged()
        {
            _itemsChanged = true;
            InvalidateMeasure();
            InvalidateArrange();
        }

        private void SetItem(FrameworkElement container, object item)
        {
            object overriden;
            if (UpdateChildDataContextOverride(container.DataContext, item, out overriden))
            {
                item = overriden;
            }
            container.DataContext = item;
            ((ContentControl)container).Content = item;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The actions match one to one by name and order.
            NotifyBraverenCollectionChangedAction action = (NotifyBraverenCollectionChangedAction)(int)e.Action;
            OnItemsCollectionChanged(sender, new NotifyBraverenCollectionChangedEventArgs(action,
                action == NotifyBraverenCollectionChangedAction.Remove ? e.OldItems : e.NewItems));
        }

        private void AttachScrollViewer()
        {
            _scrollViewer = VisualTree.FindParent<ScrollViewer>(this);
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged += OnScrollChanged;
            }
            else
            {
                SizeChanged += OnSizeChanged;
            }
            UpdateViewport();
        }

        private void DetachScrollViewer()
        {
            if (_scrollViewer != null)
            {
                _scrollViewer.ScrollChanged -= OnScrollChanged;
                _scrollViewer = null;
            }
            SizeChanged -= OnSizeChanged;
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateViewport();
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateViewport();
        }

        private void UpdateViewport()
        {
            Rect viewport;
            if (_scrollViewer != null)
            {
                // The ScrollViewer's visible area in the panel's coordinates.
                GeneralTransform toPanel = _scrollViewer.TransformToDescendant(this);
                viewport = toPanel.TransformBounds(new Rect(0, 0, _scrollViewer.ViewportWidth, _scrollViewer.ViewportHeight));
            }
            else
            {
                viewport = new Rect(RenderSize);
            }
            if (viewport != _viewportRect)
            {
                _viewportRect = viewport;
                OnViewportChanged(viewport);
                InvalidateArrange();
            }
        }
    }
}
