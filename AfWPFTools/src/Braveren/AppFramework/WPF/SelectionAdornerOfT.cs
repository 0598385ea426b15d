/*
 * Turns mouse, key and routed select events on a container into changes of a SelectionModel,
 * asking ISelectionInfo which items lie at a point, in a rectangle, in a range or one navigation
 * step away. A mouse-down on no TElement starts a lasso: the mouse is captured, the rectangle
 * grows on each move, OnRender draws it and the mouse-up applies it. A mouse-down on an element
 * goes through SelectAtMouse and Select, at preview-down, down or up as the flags choose.
 * _anchorElement, together with the model's current item, is the start point for Shift ranges and
 * key navigation. Detach undoes every hook the constructor made.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Selects the items of a control with the mouse and the keys: a click selects the item of
    /// the element under it (Ctrl adds or removes it, Shift selects the range from the current
    /// item), a drag on free space draws a lasso that selects the items in it, and the arrow,
    /// page and Home/End keys move the current item.
    /// </summary>
    public class SelectionAdorner<TElement, TItem> : Adorner where TElement : FrameworkElement
    {
        /// <summary>
        /// The container's events drive the adorner, and the lasso is kept in the container's
        /// coordinates.
        /// </summary>
        private readonly UIElement _container;
        private readonly ISelectionInfo<TElement, TItem> _info;
        private readonly SelectionModel<TItem> _model;
        /// <summary>
        /// Element of the last item made current by a click or key; it is null until then, and
        /// while it is null neither Shift ranges nor keys do anything.
        /// </summary>
        private TElement _anchorElement;
        /// <summary>
        /// Set only by a mouse-down on free space with the lasso enabled, and kept until the next
        /// mouse-up; while it has a value, moves and the mouse-up act as a lasso.
        /// </summary>
        private Point? _lassoStart;
        private Rect _lasso;

        public SelectionAdorner(UIElement container, ISelectionInfo<TElement, TItem> info, SelectionModel<TItem> model)
            : base(container)
        {
            _container = container;
            _info = info;
            _model = model;
            IsLassoEnabled = true;
            IsNavigationEnabled = true;
            ModifySelectionModel = true;
            CanClearSingleSelection = true;
            LassoBorderBrush = SystemColors.HighlightBrush;
            LassoBorderThickness = 1.0;
            LassoFillBrush = new SolidColorBrush(Color.FromArgb(0x40, 0x33, 0x99, 0xFF));
            // The adorner lies above the container, so without this it would take the mouse events
            // the container must get.
            IsHitTestVisible = false;
            _container.PreviewMouseLeftButtonDown += OnPreviewMouseDown;
            _container.MouseLeftButtonDown += OnMouseDown;
            _container.MouseMove += OnMouseMove;
            _container.MouseLeftButtonUp += OnMouseUp;
            _container.KeyDown += OnKeyDown;
            // The routed select event that reaches the container is handled like a click, through
            // OnSelectRequested.
            _container.AddHandler(SelectionAdorner.SelectEvent, new RoutedEventHandler(OnSelectRequested));
            // With no adorner layer above the container the adorner is not added, so the lasso is
            // not drawn, but the hooked events still select.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(container);
            if (layer != null)
            {
                layer.Add(this);
            }
        }

        public bool IsLassoEnabled { get; set; }

        public bool IsNavigationEnabled { get; set; }

        /// <summary>
        /// Without it, clicks are left to the control and only the lasso selects.
        /// </summary>
        public bool ModifySelectionModel { get; set; }

        /// <summary>
        /// Whether a click on free space empties the selection.
        /// </summary>
        public bool CanClearSingleSelection { get; set; }

        public bool EnableSelectionChangeEndedAfterDragging { get; set; }

        /// <summary>
        /// Toggle and Control make every click toggle its item as though Ctrl were held.
        /// </summary>
        public SelectionAdornerSelectionMode ManualSelectionMode { get; set; }

        /// <summary>
        /// This and SelectOnMouseUp choose when a click on an element selects; with neither set,
        /// the bubbling mouse-down does.
        /// </summary>
        public bool SelectOnPreviewMouseDown { get; set; }

        public bool SelectOnMouseUp { get; set; }

        /// <summary>
        /// With this set, the lasso replaces the selection on every move, not only at mouse-up.
        /// </summary>
        public bool SelectOnMouseMove { get; set; }

        public Brush LassoBorderBrush { get; set; }

        public double LassoBorderThickness { get; set; }

        public Brush LassoFillBrush { get; set; }

        /// <summary>
        /// Stops listening to the control and leaves its adorner layer.
        /// </summary>
        public void Detach()
        {
            _container.PreviewMouseLeftButtonDown -= OnPreviewMouseDown;
            _container.MouseLeftButtonDown -= OnMouseDown;
            _container.MouseMove -= OnMouseMove;
            _container.MouseLeftButtonUp -= OnMouseUp;
            _container.KeyDown -= OnKeyDown;
            // A new delegate instance removes the one added before, because delegates compare
            // equal by target and method.
            _container.RemoveHandler(SelectionAdorner.SelectEvent, new RoutedEventHandler(OnSelectRequested));
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_container);
            if (layer != null)
            {
                layer.Remove(this);
            }
        }

        /// <summary>
        /// Returns the source when it is a TElement, else what VisualTree.FindParent finds above
        /// it; OnMouseDown takes a null result as a click on free space.
        /// </summary>
        private TElement ElementAt(object source)
        {
            DependencyObject d = source as DependencyObject;
            return d as TElement ?? VisualTree.FindParent<TElement>(d);
        }

        /// <summary>
        /// The item of the element at the point (given within the element), as the control
        /// names it; false when the element stands for none.
        /// </summary>
        private bool ItemOf(TElement element, Point pointInElement, out TItem item)
        {
            item = default(TItem);
            // The info gets the point both in the container's coordinates and in the element's.
            Point pointInContainer = element.TranslatePoint(pointInElement, _container);
            IEnumerable<TItem> items = _info.GetSelectableItems(element,
                new PointHitTestParameters(pointInContainer), new PointHitTestParameters(pointInElement));
            if (items == null)
            {
                return false;
            }
            // The first non-null candidate wins; a null, empty or all-null sequence means no item,
            // and the click then selects nothing.
            foreach (TItem candidate in items)
            {
                if (candidate != null)
                {
                    item = candidate;
                    return true;
                }
            }
            return false;
        }

        private void Select(TElement element, Point pointInElement)
        {
            TItem item;
            // With ModifySelectionModel off, clicks change nothing, though keys still do.
            if (!ModifySelectionModel || element == null || !ItemOf(element, pointInElement, out item))
            {
                return;
            }
            ModifierKeys modifiers = Keyboard.Modifiers;
            bool toggle = (modifiers & ModifierKeys.Control) != 0
                || ManualSelectionMode == SelectionAdornerSelectionMode.Toggle
                || ManualSelectionMode == SelectionAdornerSelectionMode.Control;
            // A Shift range wins over toggling and replaces the selection, but it needs an anchor
            // and a current item; it leaves both unchanged, so after a click on A, Shift-clicks on
            // C and then E select A to C, then A to E.
            if ((modifiers & ModifierKeys.Shift) != 0 && _anchorElement != null && _model.HasCurrentItem)
            {
                _model.SetSelectedItems(_info.GetItemsInRange(_anchorElement, _model.CurrentItem, element, item));
                return;
            }
            if (toggle)
            {
                if (_model.IsSelected(item))
                {
                    _model.RemoveItem(item);
                }
                else
                {
                    _model.AddItem(item);
                }
            }
            else
            {
                _model.SetSelectedItem(item);
            }
            // Plain and toggle clicks move the anchor and make the item current and active, even
            // when a toggle has just removed it.
            _anchorElement = element;
            _model.SetCurrentItemActivate(item);
        }

        private void OnSelectRequested(object sender, RoutedEventArgs e)
        {
            SelectionAdorner.SelectEventArgs args = e as SelectionAdorner.SelectEventArgs;
            // Without SelectEventArgs, the point (0,0) of the element is used.
            Select(ElementAt(e.OriginalSource), args != null ? args.MousePosition : new Point());
        }

        private void SelectAtMouse(MouseEventArgs e)
        {
            TElement element = ElementAt(e.OriginalSource);
            // Clicks within an element marked as a manual selection click are left to that
            // element.
            if (element != null && !IsManualSelectionClick(e.OriginalSource as DependencyObject, element))
            {
                Select(element, e.GetPosition(element));
            }
        }

        /// <summary>
        /// Whether the source, or an element between it and the item's element, takes its clicks
        /// itself.
        /// </summary>
        private static bool IsManualSelectionClick(DependencyObject source, TElement element)
        {
            // Climbs by visual parent from Visuals and by logical parent from other objects, such
            // as text content elements, and stops before the item's element, which is not checked;
            // a source outside the element is climbed to its root.
            for (DependencyObject d = source; d != null && d != element; d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d))
            {
                if (SelectionAdorner.GetIsManualSelectionClick(d))
                {
                    return true;
                }
            }
            return false;
        }

        private void OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (SelectOnPreviewMouseDown)
            {
                SelectAtMouse(e);
            }
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            TElement element = ElementAt(e.OriginalSource);
            if (element == null)
            {
                // Holding Ctrl keeps the selection when the press starts a lasso.
                if (CanClearSingleSelection && ModifySelectionModel && (Keyboard.Modifiers & ModifierKeys.Control) == 0)
                {
                    _model.ClearSelectedItems(true);
                }
                if (IsLassoEnabled)
                {
                    _lassoStart = e.GetPosition(_container);
                    // Capture sends the moves and the mouse-up to the container even when the
                    // pointer leaves it.
                    _container.CaptureMouse();
                }
                return;
            }
            // Selects here only when neither of the other timings is chosen.
            if (!SelectOnPreviewMouseDown && !SelectOnMouseUp)
            {
                SelectAtMouse(e);
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (_lassoStart.HasValue && e.LeftButton == MouseButtonState.Pressed)
            {
                // A Rect built from two points is normalized, so a drag up or left gives the same
                // positive size as one down or right.
                _lasso = new Rect(_lassoStart.Value, e.GetPosition(_container));
                InvalidateVisual();
                if (SelectOnMouseMove)
                {
                    _model.SetSelectedItems(_info.GetItemsInRect(_lasso));
                }
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_lassoStart.HasValue)
            {
                _lassoStart = null;
                _container.ReleaseMouseCapture();
                _model.SetSelectedItems(_info.GetItemsInRect(_lasso));
                // InvalidateVisual then redraws with no lasso.
                _lasso = Rect.Empty;
                InvalidateVisual();
                if (EnableSelectionChangeEndedAfterDragging)
                {
                    // Raised in addition to any SelectionChangeEnded the model raised for the
                    // change itself, and also when the lasso changed nothing.
                    _model.TriggerSelectionChangeEnded();
                }
                return;
            }
            if (SelectOnMouseUp)
            {
                SelectAtMouse(e);
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // Keys do nothing until a click or navigation has set an anchor and the model has a
            // current item.
            if (!IsNavigationEnabled || _anchorElement == null || !_model.HasCurrentItem)
            {
                return;
            }
            SelectionAdornerNavigationPoint nav;
            switch (e.Key)
            {
                case Key.Left: nav = SelectionAdornerNavigationPoint.Left; break;
                case Key.Right: nav = SelectionAdornerNavigationPoint.Right; break;
                case Key.Up: nav = SelectionAdornerNavigationPoint.Up; break;
                case Key.Down: nav = SelectionAdornerNavigationPoint.Down; break;
                case Key.PageUp: nav = SelectionAdornerNavigationPoint.PageUp; break;
                case Key.PageDown: nav = SelectionAdornerNavigationPoint.PageDown; break;
                case Key.Home: nav = SelectionAdornerNavigationPoint.Home; break;
                case Key.End: nav = SelectionAdornerNavigationPoint.End; break;
                // Other keys are left unhandled.
                default: return;
            }
            TElement element;
            TItem item;
            _info.Navigate(_anchorElement, _model.CurrentItem, nav, null, out element, out item);
            // When navigation finds no element, the key stays unhandled and the selection stays
            // unchanged.
            if (element != null)
            {
                _anchorElement = element;
                // Navigation always leaves exactly one item selected; Shift and Ctrl are not read
                // here.
                _model.SetSelectedItem(item);
                _model.SetCurrentItemActivate(item);
                e.Handled = true;
            }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Draws the lasso only during a drag; after a mouse-up, the cleared start and
            // Rect.Empty both stop it.
            if (_lassoStart.HasValue && !_lasso.IsEmpty)
            {
                drawingContext.DrawRectangle(LassoFillBrush, new Pen(LassoBorderBrush, LassoBorderThickness), _lasso);
            }
        }
    }
}
