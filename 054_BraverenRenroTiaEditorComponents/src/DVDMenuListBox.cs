/*
 * Shows the menu items of a DVDMenuListModel DataContext in a WPF list box and serves as the
 * ISelectionInfo source for a SelectionAdorner, which handles click and lasso selection. The
 * adorner needs the model's MenuSelectionModel and the template's items panel, so it is created
 * only once both exist; both OnLoaded and OnApplyTemplate try, and whichever runs second usually
 * succeeds. During a drag, OnCanDrop records the drop flags and shrinks the DragManager's drag
 * feedback, saving its offset first; the offset is written back when DragManager raises DragEnded.
 * MenuListHorizontalSoftScrollInfo snaps horizontal scrolling to whole item widths.
 */
using System;
using System.Linq;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;

using Timer = System.Timers.Timer;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Automation;
using Braveren.AppFramework;


namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDMenuListBox : BraverenListBox, ISelectionInfo<DVDMenuListBoxItem, IMenuListItem>
    {
        #region --- Members ---
        /// <summary>
        /// True while the feedback is scaled and the DragManager offset is overridden. It stops
        /// later OnCanDrop calls from saving the overridden offset as the original, and stops
        /// RestoreDragFeedbackOverride from restoring twice.
        /// </summary>
        private bool _bOverrideDefaultDragFeedback = false;
        /// <summary>
        /// The DragManager offset as it was before scaling, written back when the drag ends.
        /// </summary>
        private Point? _initialDragFeedbackOverrideOffset = null;

        /// <summary>
        /// Created lazily by TryLoadSelectionAdorner, then detached and cleared on unload so that a
        /// reload builds a new one.
        /// </summary>
        private SelectionAdorner<DVDMenuListBoxItem, IMenuListItem> _selectionAdorner = null;
        /// <summary>
        /// Keeps a repeated Loaded without an Unloaded between them from subscribing to DragEnded a
        /// second time.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Items panel from the template: the element the adorner is attached to, the coordinate
        /// space for thumbnail hit tests, and the height used to scale drag feedback.
        /// </summary>
        private Panel _myItemsPanel = null;
        private SoftScrollViewer _scrollViewer = null;

        /// <summary>
        /// Holds the flags of the current drag-over and is reset to None when the drag leaves or
        /// drops.
        /// </summary>
        public static readonly DependencyProperty DropFlagsProperty = DependencyProperty.Register("DropFlags",
            typeof(DropFlags), typeof(DVDMenuListBox),
            new PropertyMetadata(DropFlags.None));

        #endregion

        #region --- Properties ---

        public DropFlags DropFlags
        {
            get => (DropFlags)GetValue(DropFlagsProperty);
            set => SetValue(DropFlagsProperty, value);
        }

        #endregion

        #region --- Overrides ---
        /// <summary>
        /// Left empty without calling base, so the ListBox's own arrow-key navigation and selection
        /// never run.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
        }
        #endregion

        public DVDMenuListBox()
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
            Focusable = true;
            MouseDown += new MouseButtonEventHandler(OnDVDMenuListBox_MouseDown);

        }

        private void OnDVDMenuListBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focus is taken only when it is not already inside, so an item that just focused
            // itself on click keeps focus.
            if (!IsKeyboardFocusWithin)
            {
                Focus();
            }
        }

        #region --- Drag and Drop ---
        /// <summary>
        /// Runs on every OnCanDrop but scales at most once per drag. Example: a panel 100 high and
        /// feedback 200 by 150 give ratio 100 / 200 = 0.5, which scales the feedback about its
        /// centre and sets the offset to the centre (100, 75).
        /// </summary>
        private void ScaleDragFeedback()
        {
            if (_bOverrideDefaultDragFeedback == false)
            {
                if (DragManager.AttachedDragFeedback == null)
                {
                    return;
                }

                Size thumbSize = DragManager.AttachedDragFeedback.RenderSize;
                double panelItemHeight = _myItemsPanel.ActualHeight;
                // Skips scaling when the panel has not been laid out (NaN or under 1) or the
                // feedback is already shorter than the panel. The flag stays false, so the next
                // OnCanDrop tries again.
                if (double.IsNaN(panelItemHeight) || panelItemHeight < 1 || thumbSize.Height < panelItemHeight)
                    return;

                // Saved before it is overwritten below, so that RestoreDragFeedbackOverride can
                // put it back.
                _initialDragFeedbackOverrideOffset = DragManager.DragFeedbackOverrideOffset;

                double ratioToScale = panelItemHeight / thumbSize.Width;

                DragManager.AttachedDragFeedback.RenderTransform = new ScaleTransform(ratioToScale, ratioToScale);
                DragManager.AttachedDragFeedback.RenderTransformOrigin = new Point(0.5, 0.5);
                DragManager.DragFeedbackOverrideOffset = new Point(thumbSize.Width / 2, thumbSize.Height / 2);
                _bOverrideDefaultDragFeedback = true;
            }
        }

        /// <summary>
        /// Restores only the offset and clears the saved value so the next drag starts over.
        /// </summary>
        private void RestoreDragFeedbackOverride()
        {
            if (_bOverrideDefaultDragFeedback == true)
            {
                DragManager.DragFeedbackOverrideOffset = _initialDragFeedbackOverrideOffset;
                _bOverrideDefaultDragFeedback = false;
                _initialDragFeedbackOverrideOffset = null;
            }
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            base.OnDragLeave(e);

            DropFlags = DropFlags.None;
        }

        protected override void OnDropped(object sender, DropEventArgs e)
        {
            base.OnDropped(sender, e);

            DropFlags = DropFlags.None;
        }

        void OnDragManagerDragEnded(object sender, DraggingEventArgs e)
        {
            RestoreDragFeedbackOverride();
        }

        protected override void OnCanDrop(object sender, DropEventArgs e)
        {
            base.OnCanDrop(sender, e);

            // Copied after the base handler has run on the event arguments.
            DropFlags = e.DropFlags;

            ScaleDragFeedback();
        }

        #endregion

        #region --- Init & Uninit ---
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
                return;

            _isLoaded = true;

            // FindResource throws if the key is missing; a resource that is not a Style leaves
            // DropFeedbackStyle null.
            Style dropFeedbackStyle = FindResource("DropFeedbackControlStyleWithOffset") as Style;

            DropFeedbackStyle = dropFeedbackStyle;

            // Removed again in OnUnloaded; the new delegate there matches this one because
            // delegates compare by target and method.
            DragManager.DragEnded += new DraggingEventHandler(OnDragManagerDragEnded);

            TryLoadSelectionAdorner();
        }

        /// <summary>
        /// Does nothing unless the DataContext is a DVDMenuListModel with a selection model and the
        /// items panel has been found. In that case it is retried on the next Loaded or template
        /// application.
        /// </summary>
        private void TryLoadSelectionAdorner()
        {
            if (_selectionAdorner != null)
                return;

            if (this.DataContext is DVDMenuListModel)
            {
                SelectionModel<IMenuListItem> model = (this.DataContext as DVDMenuListModel).MenuSelectionModel;

                if (model != null && _myItemsPanel != null)
                {
                    _selectionAdorner = new SelectionAdorner<DVDMenuListBoxItem, IMenuListItem>(_myItemsPanel, this, model);
                    _selectionAdorner.IsLassoEnabled = true;
                }
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Reset so that the next Loaded subscribes again and rebuilds the adorner.
            _isLoaded = false;

            if (_selectionAdorner != null)
            {
                _selectionAdorner.Detach();
                _selectionAdorner = null;
            }

            DragManager.DragEnded -= new DraggingEventHandler(OnDragManagerDragEnded);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Either part may be missing, which leaves it null; Navigate checks the scroll viewer
            // before using it.
            _myItemsPanel = Template.FindName("PART_ItemsPanel", this) as Panel;
            _scrollViewer = Template.FindName("PART_scrollViewer", this) as SoftScrollViewer;

            TryLoadSelectionAdorner();
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            // The right margin of each item comes from the ListBoxItemMargin resource when it is a
            // double (8.0 gives a right margin of 8); otherwise it is 0.
            object marginValue = TryFindResource("ListBoxItemMargin");
            double rightMarginValue = 0;
            if (marginValue != null && marginValue is double)
            {
                rightMarginValue = (double)marginValue;
            }

            return new DVDMenuListBoxItem(rightMarginValue);
        }
        #endregion

        #region --- ISelectionInfo ---

        /// <summary>
        /// Returns null when the DataContext is not a DVDMenuListModel.
        /// </summary>
        public IEnumerable<IMenuListItem> GetAllItems()
        {
            if (this.DataContext is DVDMenuListModel)
            {
                return (this.DataContext as DVDMenuListModel).MenuList;
            }
            return null;
        }

        public IEnumerable<IMenuListItem> GetItemsInRange(DVDMenuListBoxItem beginElement, IMenuListItem beginItem, DVDMenuListBoxItem endElement, IMenuListItem endItem)
        {
            DVDMenuListModel model = DataContext as DVDMenuListModel;
            if (model == null)
            {
                return null;
            }

            // Normalize begin and end
            ObservableCollection<IMenuListItem> allItems = model.MenuList;
            // Finds which endpoint comes first in MenuList, comparing by reference because == on
            // interface types is reference equality. If the end item comes first, the two are
            // swapped. Example: for A,B,C,D with begin C and end A, A is met first, so A..C is
            // returned.
            bool forwards = false;
            foreach (IMenuListItem item in allItems)
            {
                if (item == beginItem)
                {
                    break;
                }
                if (item == endItem)
                {
                    forwards = true;
                    break;
                }
            }
            if (forwards == true)
            {
                IMenuListItem tmpItem = endItem;
                endItem = beginItem;
                beginItem = tmpItem;
            }

            List<IMenuListItem> itemsInRange = new List<IMenuListItem>();

            // Collects from begin to end inclusive. If begin equals end, the result is that one
            // item; if begin is not in the list, the result is empty.
            bool bInRange = false;
            foreach (IMenuListItem item in allItems)
            {
                if ((bInRange == false) && (item == beginItem))
                {
                    bInRange = true;
                }
                if (bInRange == true)
                {
                    itemsInRange.Add(item);
                    if (item == endItem)
                    {
                        break;
                    }
                }
            }
            return itemsInRange;
        }

        public IEnumerable<IMenuListItem> GetItemsInRect(System.Windows.Rect rect)
        {
            return null;
        }

        /// <summary>
        /// When the item has a thumbnail, its content bounds are moved into panel coordinates. A
        /// point hit must fall inside them and a lasso rectangle must intersect them, so clicks
        /// beside the thumbnail select nothing.
        /// </summary>
        public IEnumerable<IMenuListItem> GetSelectableItems(DVDMenuListBoxItem testElement, HitTestParameters adornedParam, HitTestParameters hitParam)
        {
            // If DVDMenuListBoxItem has thumbnail, use it to check hitParam intersection.
            if (testElement.ThumbnailGrid != null)
            {
                var bounds = VisualTreeHelper.GetContentBounds(testElement.ThumbnailGrid);
                Point topLeft = testElement.ThumbnailGrid.TranslatePoint(bounds.TopLeft, _myItemsPanel);
                Rect transformedBounds = new Rect(topLeft, bounds.Size);
                if (adornedParam is PointHitTestParameters)
                {
                    // Point hit test, is it within bounds?
                    Point hitPoint = (adornedParam as PointHitTestParameters).HitPoint;
                    if (transformedBounds.Contains(hitPoint) == false)
                        return null;
                }
                else if (adornedParam is GeometryHitTestParameters)
                {
                    // Rect selection, if it doesn't intersect, return null
                    Rect hitRect = (adornedParam as GeometryHitTestParameters).HitGeometry.Bounds;
                    if (transformedBounds.IntersectsWith(hitRect) == false)
                        return null;
                }
            }

            // Returns the single item bound to the container.
            return new DVDMenuListModel.MenuListItem[] { testElement.DataContext as DVDMenuListModel.MenuListItem };
        }

        /// <summary>
        /// Only Left and Right move; any other navigation value gets no predicted element and falls
        /// through to the branch that returns the origin unchanged.
        /// </summary>
        public void Navigate(DVDMenuListBoxItem originElement, IMenuListItem originItem, SelectionAdornerNavigationPoint nav, object param, out DVDMenuListBoxItem visual, out IMenuListItem item)
        {
            DependencyObject testElem = null;
            if (nav == SelectionAdornerNavigationPoint.Left)
            {
                testElem = originElement.PredictFocus(System.Windows.Input.FocusNavigationDirection.Left);
            }
            else if (nav == SelectionAdornerNavigationPoint.Right)
            {
                testElem = originElement.PredictFocus(System.Windows.Input.FocusNavigationDirection.Right);
            }

            DVDMenuListBoxItem listItem = testElem as DVDMenuListBoxItem;
            if (listItem != null)
            {
                visual = listItem;
                item = listItem.DataContext as IMenuListItem;

                // When the new item has no item beyond it in that direction, the view scrolls one
                // line so the next item comes into view before the next move.
                if (nav == SelectionAdornerNavigationPoint.Left)
                {
                    if ((listItem.PredictFocus(System.Windows.Input.FocusNavigationDirection.Left) is DVDMenuListBoxItem) == false)
                    {
                        if (_scrollViewer != null)
                            _scrollViewer.LineLeft();
                    }
                }
                else if (nav == SelectionAdornerNavigationPoint.Right)
                {
                    if ((listItem.PredictFocus(System.Windows.Input.FocusNavigationDirection.Right) is DVDMenuListBoxItem) == false)
                    {
                        if (_scrollViewer != null)
                            _scrollViewer.LineRight();
                    }
                }
            }
            else
            {
                // With no neighbour found, the view scrolls one line and the selection stays on
                // the origin, so repeated presses reveal hidden items.
                if (_scrollViewer != null)
                {
                    if (nav == SelectionAdornerNavigationPoint.Left)
                        _scrollViewer.LineLeft();
                    else if (nav == SelectionAdornerNavigationPoint.Right)
                        _scrollViewer.LineRight();
                }

                visual = originElement;
                item = originItem;
            }
        }
        #endregion
    }

    /// <summary>
    /// Snaps the viewport and offset to multiples of the first child's width, so the items are
    /// treated as all the same width.
    /// </summary>
    internal class MenuListHorizontalSoftScrollInfo : SoftScrollInfo
    {
        protected override Size MeasureOverride(Size constraint)
        {
            Size measureSize = base.MeasureOverride(constraint);
            if (!GetPanelInfo(out double panelWidth, out double childWidth))
                return measureSize;
            // Cuts the measured width down to whole items: 350 available with 100-wide items gives
            // 300.
            measureSize.Width = Math.Floor(measureSize.Width / childWidth) * childWidth;
            return measureSize;
        }

        /// <summary>
        /// Reports failure when the content is not a Panel, has no children, or its first child or
        /// the panel has no width yet, as before layout.
        /// </summary>
        private bool GetPanelInfo(out double PanelWidth, out double ChildWidth)
        {
            Panel panel = (this).ContentElement as Panel;
            if (panel != null && panel.Children.Count > 0 && panel.Children[0] is FrameworkElement)
            {
                double width = (panel.Children[0] as FrameworkElement).ActualWidth;
                if (width != 0 && panel.ActualWidth != 0)
                {
                    PanelWidth = panel.ActualWidth;
                    ChildWidth = width;
                    return true;
                }
            }
            PanelWidth = 0;
            ChildWidth = 0;
            return false;
        }

        public override void SetHorizontalOffset(Double offset)
        {
            // When the panel information is unavailable, the offset request is ignored and the
            // base is not called.
            if (GetPanelInfo(out double panelWidth, out double childWidth))
            {
                // Rounds to the nearest item boundary: with 100-wide items, 140 becomes 100 and
                // 160 becomes 200.
                double newOffset = Math.Round(offset / childWidth) * childWidth;
                double maxOffset = panelWidth - ActualWidth;
                // Within half an item of the end, the offset jumps to the maximum so the last item
                // sits at the right edge. Example: a panel 1000 wide and a viewport 300 wide give
                // a maximum of 700, and any offset above 650 goes to 700.
                if (offset > maxOffset - childWidth / 2)
                {
                    base.SetHorizontalOffset(maxOffset);
                    return;
                }
                base.SetHorizontalOffset(Math.Min(newOffset, maxOffset));
            }
        }

        /// <summary>
        /// Steps one item width and goes through SetHorizontalOffset, so the result is snapped as
        /// well.
        /// </summary>
        public override void LineLeft()
        {
            if (GetPanelInfo(out _, out double childWidth))
            {
                double newOffset = HorizontalOffset - childWidth;
                SetHorizontalOffset(newOffset);
            }
        }

        public override void LineRight()
        {
            if (GetPanelInfo(out _, out double childWidth))
            {
                double newOffset = HorizontalOffset + childWidth;
                SetHorizontalOffset(newOffset);
            }
        }
    }
}
