/*
 * Lays out a list of data items as a grid of fixed-size cells and creates a view only for cells
 * that intersect the current viewport. ItemsPanelBase registers itself with ScrollItemsManager
 * while loaded. SetViewport stores the viewport and scroll offset and re-runs RefreshVisualCore,
 * which creates an ItemsPanelControl for each newly visible item and hides every control outside
 * the viewport. MeasureOverride reports the size of the whole grid from PanelChildren, and
 * ArrangeOverride places each existing control in its cell with the same row and column
 * arithmetic. Subclasses supply the items, ExpandState and the cell sizes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Plain UserControl that CreateItem makes for each item, with that item as its DataContext.
    /// </summary>
    public class ItemsPanelControl : UserControl
    {
        public ItemsPanelControl()
        {
        }
    }
    public abstract class ItemsPanelBase : Panel, IScrollItem
    {
        /// <summary>
        /// Loading registers the panel with ScrollItemsManager, unloading unregisters it, and a new
        /// DataContext re-runs the visibility pass.
        /// </summary>
        public ItemsPanelBase()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnLoaded;
            DataContextChanged += OnDataContextChanged;
        }

        protected virtual void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RefreshVisualCore();
        }
        protected virtual void OnLoaded(object sender, RoutedEventArgs e)
        {
            ScrollItemsManager.Register(this);
        }
        protected virtual void OnUnLoaded(object sender, RoutedEventArgs e)
        {
            ScrollItemsManager.Unregister(this);
        }
        /// <summary>
        /// RefreshVisualCore subtracts the translation point from every cell position, so cells are
        /// tested against the viewport in scrolled coordinates.
        /// </summary>
        public void SetViewport(Rect viewportRect, Point transPt)
        {
            _viewportRect = viewportRect;
            _transPt = transPt;
            RefreshVisualCore();
        }

        /// <summary>
        /// Collects, in child order, the data items of children whose DataContext is a selected
        /// IItemsPanelItem, and skips every other child.
        /// </summary>
        public List<IItemsPanelItem> GetSelectItems()
        {
            List<IItemsPanelItem> ret = new List<IItemsPanelItem>();
            for (int i = 0; i < Children.Count; i++)
            {
                FrameworkElement ele = Children[i] as FrameworkElement;
                if (ele != null)
                {
                    IItemsPanelItem item = ele.DataContext as IItemsPanelItem;
                    if (item != null && item.IsSelected)
                    {
                        ret.Add(item);
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// The default match is reference identity, and a null on either side never matches.
        /// </summary>
        protected virtual Boolean CamparePanelItem(IItemsPanelItem c, IItemsPanelItem t)
        {
            if (c == null || t == null)
                return false;
            return ReferenceEquals(c, t);
        }
        /// <summary>
        /// This is a linear search over Children, so refreshing n items against m children costs up
        /// to n×m comparisons.
        /// </summary>
        public virtual ItemsPanelControl FindItemControl(IItemsPanelItem item)
        {
            foreach (UIElement ele in Children)
            {
                ItemsPanelControl control = ele as ItemsPanelControl;
                if (control != null)
                {
                    IItemsPanelItem cur = control.DataContext as IItemsPanelItem;
                    if (cur != null && CamparePanelItem(cur, item))
                    {
                        return control;
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// The new control is appended to Children and is not placed until the next arrange pass.
        /// </summary>
        protected virtual ItemsPanelControl CreateItem(IItemsPanelItem item)
        {
            ItemsPanelControl control = new ItemsPanelControl();
            control.DataContext = item;
            Children.Add(control);
            return control;
        }
        /// <summary>
        /// Uses the viewport's X, width and height but a top of 0; the vertical scroll offset
        /// enters through the cell positions instead.
        /// </summary>
        protected virtual Rect GetTargetRect()
        {
            return new Rect(_viewportRect.X, 0, _viewportRect.Width, _viewportRect.Height);
        }
        /// <summary>
        /// Nothing happens while the panel is hidden or has no items. Cells use the rendered width
        /// and the same row and column rules as ArrangeOverride, minus the scroll offset. Cells are
        /// tested only when ExpandState is 1, so with any other value every control ends up hidden.
        /// Controls are never removed here; they are only made Visible or Hidden.
        /// </summary>
        protected virtual void RefreshVisualCore()
        {
            if (!IsVisible)
                return;
            if (PanelChildren == null)
                return;
            Rect testRect = new Rect(new Point(), RenderSize);
            Rect tmpRect;
            Rect targetRect = GetTargetRect();
            int row, column;
            int childrenIndex = 0;
            int childrenPerRow = CalculateChildrenPerRow(testRect.Width);
            Double horiSpace = 0;
            List<ItemsPanelControl> visibles = new List<ItemsPanelControl>();
            if (ExpandState == 1)
            {
                foreach (IItemsPanelItem item in PanelChildren)
                {
                    row = childrenIndex / childrenPerRow;
                    column = childrenIndex % childrenPerRow;

                    horiSpace = GetHoriSpace(testRect.Width);

                    tmpRect = new Rect(column * (ChildWidth + MinSpace + horiSpace) - _transPt.X, row * (ChildHeight + MinSpace) - _transPt.Y, ChildWidth, ChildHeight);

                    childrenIndex++;
                    // With the default sizes, the item at column 1, row 2 sits at (210, 340)
                    // before the offset, and it counts as visible only if that 200×160 rectangle
                    // overlaps the target rectangle.
                    if (IsIntersect(tmpRect, targetRect))
                    {
                        ItemsPanelControl control = FindItemControl(item);
                        if (control == null)
                        {
                            control = CreateItem(item);
                        }
                        if (control != null)
                        {
                            if (control.DataContext != item)
                                control.DataContext = item;
                            visibles.Add(control);
                        }
                    }
                }
            }
            foreach (UIElement ele in Children)
            {
                ItemsPanelControl control = ele as ItemsPanelControl;
                if (control != null)
                {
                    // visibles.Contains searches the list, so this step is linear for each child.
                    if (visibles.Contains(control))
                    {
                        control.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        control.Visibility = Visibility.Hidden;//不能用Visibility.Collapsed，否则panel.RenderSize正好会设置为SizeChange(0,0)的效果与ArrangeOverride的结果相反
                    }
                }
            }

            InvalidateVisual();
        }
        /// <summary>
        /// Calls MeasureOverride directly with the current width and unbounded height. This
        /// re-measures the children and stores ConstraintSize, and the returned size is discarded.
        /// </summary>
        protected virtual void ReMeasureOverride()
        {
            MeasureOverride(new Size(this.ActualWidth, Double.PositiveInfinity));
        }
        protected Boolean IsIntersect(Rect first, Rect second)
        {
            return first.IntersectsWith(second);
        }
        /// <summary>
        /// Uses the owning ItemsControl's item count when this panel is its items host, and the
        /// number of children otherwise.
        /// </summary>
        protected virtual int GetItemCount()
        {
            ItemsControl owner = ItemsControl.GetItemsOwner(this);
            if (owner == null)
                return Children.Count;
            if (owner.Items == null)
                return 0;
            return owner.Items.Count;
        }
        /// <summary>
        /// For a finite width, a width of 650 with the defaults gives (650 + 10) / (200 + 10) =
        /// 3.14, which is floored to 3 per row. Any width below 410 gives 1.
        /// </summary>
        protected virtual int CalculateChildrenPerRow(double availableWidth)
        {
            int childrenPerRow;
            // With unbounded width all items go in one row. If the owner reports no items, the
            // child count is used instead, then the item list, and this can also be 0.
            if (availableWidth == double.PositiveInfinity)
            {
                childrenPerRow = GetItemCount();
                if (childrenPerRow == 0)
                    childrenPerRow = Children.Count;
                if (childrenPerRow == 0 && PanelChildren != null)
                    childrenPerRow = PanelChildren.Count;
            }
            else
                childrenPerRow = Math.Max(1, (int)Math.Floor((availableWidth + MinSpace) / (ChildWidth + MinSpace)));
            return childrenPerRow;
        }
        /// <summary>
        /// The extra gap between columns applies only when NeedHoriSpace is true (false by
        /// default). It spreads the width left over after the minimum layout across the gaps
        /// between columns. For width 650 with 3 per row: (650 − 3 × 210 + 10) / 2 = 15, so the
        /// last column ends exactly at 650.
        /// </summary>
        private Double GetHoriSpace(Double width)
        {
            if (!NeedHoriSpace)
                return 0;
            if (HorizontalChildAlignment != HorizontalAlignment.Stretch)//stretch时自动计算水平间距
                return MinSpace;
            if (width == Double.PositiveInfinity)
                return MinSpace;

            int childrenPerRow = CalculateChildrenPerRow(width);

            if (childrenPerRow == 0 || childrenPerRow == 1)
                return MinSpace;

            return (width - (childrenPerRow * (ChildWidth + MinSpace)) + MinSpace) / (childrenPerRow - 1);
        }
        /// <summary>
        /// The width covers one full row without a trailing gap, and the height covers the
        /// rounded-up number of rows. For example, 7 items at 3 per row give 3 × 210 − 10 = 620 by
        /// 3 × 170 − 10 = 500. With no items the height is 0.
        /// </summary>
        private Size CalculateExtent(Size availableSize, int itemCount)
        {
            int childrenPerRow = CalculateChildrenPerRow(availableSize.Width);

            if (itemCount == 0 && childrenPerRow == 0)
                return new Size(0, 0);

            if (itemCount == 0)
                return new Size((childrenPerRow * (ChildWidth + MinSpace)) - MinSpace, 0);

            return new Size((childrenPerRow * (ChildWidth + MinSpace)) - MinSpace, (ChildHeight + MinSpace) * Math.Ceiling(itemCount / (Double)childrenPerRow) - MinSpace);
        }
        /// <summary>
        /// Every child is measured at the fixed cell size whatever the constraint. The returned
        /// size is the full grid extent, not only the visible part.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            ConstraintSize = constraint;

            UIElementCollection children = Children;
            foreach (UIElement child in children)
            {
                child.Measure(new Size(ChildWidth, ChildHeight));
            }
            if (PanelChildren == null)
                return new Size(0, 0);
            return CalculateExtent(constraint, PanelChildren.Count);
        }
        /// <summary>
        /// Items without a control, because their cell was never visible, are skipped, and no
        /// scroll offset is applied here. The panel reports finalSize as its size in both return
        /// paths.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (PanelChildren == null)
                return finalSize;
            UIElementCollection children = Children;

            Rect testRect;

            int childrenPerRow = CalculateChildrenPerRow(finalSize.Width);

            int row, column;
            int childrenIndex = 0;
            Double horiSpace = 0;
            foreach (IItemsPanelItem item in PanelChildren)
            {
                row = childrenIndex / childrenPerRow;
                column = childrenIndex % childrenPerRow;

                horiSpace = GetHoriSpace(finalSize.Width);

                testRect = new Rect(column * (ChildWidth + MinSpace + horiSpace), row * (ChildHeight + MinSpace), ChildWidth, ChildHeight);
                childrenIndex++;
                ItemsPanelControl control = FindItemControl(item);
                if (control != null)
                    control.Arrange(testRect);
            }
            return finalSize;
        }

        protected virtual HorizontalAlignment HorizontalChildAlignment
        {
            get { return HorizontalAlignment.Stretch; }
        }

        /// <summary>
        /// RefreshVisualCore shows controls only when this is 1.
        /// </summary>
        protected virtual int ExpandState
        {
            get;
        }
        protected virtual List<IItemsPanelItem> PanelChildren
        {
            get;
        }

        /// <summary>
        /// Holds the last viewport passed to SetViewport, and stays an all-zero Rect until then.
        /// </summary>
        protected Rect _viewportRect;
        protected virtual Double MinSpace
        {
            get { return 10; }
        }
        protected virtual Double ChildHeight
        {
            get { return 160; }
        }
        protected virtual Double ChildWidth
        {
            get { return 200; }
        }
        protected virtual Boolean NeedHoriSpace
        {
            get { return false; }
        }
        private Point _transPt;
        protected virtual Size ConstraintSize
        {
            get;
            set;
        }
    }
}
