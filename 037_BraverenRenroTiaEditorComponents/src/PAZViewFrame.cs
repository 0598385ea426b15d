/*
 * Draws one pan-and-zoom rectangle and lets the user drag it by its inner grab area. The grab area
 * is an invisible Thumb that is the control's only visual child and is arranged at InnerGrabRect.
 * Setting PAZ converts the parameter to a screen rectangle through the PAZPreviewModel in
 * DataContext. Each drag delta moves the screen and grab rectangles together, optionally clamped
 * to the parent. When a drag finishes, the static PAZSetCustomEvent fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One pan-and-zoom frame of PAZPreviewControl: draws its screen rectangle and lets the user
    /// drag it by its inner grab area. Each drag is a custom pan-and-zoom edit and raises
    /// PAZSetCustomEvent.
    /// </summary>
    public class PAZViewFrame : Control
    {
        /// <summary>
        /// Static, so one handler hears drag completions from every frame; the event carries no
        /// sender or rectangle.
        /// </summary>
        public static event Action PAZSetCustomEvent;

        private readonly Thumb _moveThumb = new Thumb();
        /// <summary>
        /// Empty means nothing is drawn.
        /// </summary>
        private Rect _screenRect = Rect.Empty;
        private Rect _innerGrabRect = Rect.Empty;
        private PAZParameter _paz;
        private Brush _activeBrush;
        private bool _isSelected;
        private bool _isMouseOn;

        public PAZViewFrame()
        {
            // With opacity 0 the thumb is invisible but still takes mouse input, so the grab area
            // works without drawing anything.
            _moveThumb.Opacity = 0;
            _moveThumb.Cursor = Cursors.SizeAll;
            _moveThumb.DragDelta += OnMoveThumbDragDelta;
            _moveThumb.DragCompleted += OnMoveThumbDragCompleted;
            // AddVisualChild, together with the VisualChildrenCount and GetVisualChild overrides,
            // puts the thumb in the visual tree so it can render and be hit-tested.
            AddVisualChild(_moveThumb);
            Foreground = Brushes.White;
        }

        public Brush ActiveBrush
        {
            get { return _activeBrush; }
            set { _activeBrush = value; InvalidateVisual(); }
        }

        public Cursor DragMoveCursor
        {
            get { return _moveThumb.Cursor; }
            set { _moveThumb.Cursor = value; }
        }

        public Rect ScreenRect
        {
            get { return _screenRect; }
            set { _screenRect = value; InvalidateArrange(); InvalidateVisual(); }
        }

        /// <summary>
        /// The view this frame shows. Setting it places the frame: the model's CalcRect gives the
        /// rect on the content area, moved into the parent canvas, which is centred in that area.
        /// </summary>
        public PAZParameter PAZ
        {
            get { return _paz; }
            set
            {
                _paz = value;
                PAZPreviewModel model = DataContext as PAZPreviewModel;
                // Both a null parameter and a missing model clear the frame, so DataContext must
                // be set before PAZ for the frame to appear.
                if (value == null || model == null)
                {
                    ScreenRect = Rect.Empty;
                    return;
                }
                Rect rect = model.CalcRect(value.Zoom, value.PositionX, value.PositionY);
                FrameworkElement canvas = Parent as FrameworkElement;
                // The shift applies only when the parent has an explicit Width and Height; an
                // auto-sized parent leaves the rect in content coordinates.
                if (canvas != null && !double.IsNaN(canvas.Width) && !double.IsNaN(canvas.Height))
                {
                    // Example: content 1920 wide in a canvas 1000 wide moves the rect left by
                    // (1920 - 1000) / 2 = 460.
                    rect.Offset(-(model.ContentSize.Width - canvas.Width) / 2, -(model.ContentSize.Height - canvas.Height) / 2);
                }
                ScreenRect = rect;
            }
        }

        public Rect InnerGrabRect
        {
            get { return _innerGrabRect; }
            // Only an arrange is needed, because OnRender does not draw the grab rect.
            set { _innerGrabRect = value; InvalidateArrange(); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; InvalidateVisual(); }
        }

        public bool IsOnTheFly { get; set; }

        /// <summary>While set, a drag keeps the frame inside the parent's area.</summary>
        public bool IsStayIn { get; set; }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return _moveThumb;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // An empty grab rect arranges the thumb at zero size, so a frame without one cannot be
            // dragged.
            _moveThumb.Arrange(_innerGrabRect.IsEmpty ? new Rect() : _innerGrabRect);
            return finalSize;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (_screenRect.IsEmpty)
                return;
            // The active brush is used while the frame is selected or hovered, and only when one
            // is set.
            Brush brush = ((_isSelected || _isMouseOn) && _activeBrush != null) ? _activeBrush : Foreground;
            drawingContext.DrawRectangle(null, new Pen(brush, 1), _screenRect);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            _isMouseOn = true;
            InvalidateVisual();
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            _isMouseOn = false;
            InvalidateVisual();
        }

        private void OnMoveThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            Vector v = new Vector(e.HorizontalChange, e.VerticalChange);
            FrameworkElement area = Parent as FrameworkElement;
            if (IsStayIn && area != null)
            {
                // The frame may not leave the parent's area: the move is cut at its edges.
                v.X = Math.Max(-_screenRect.Left, Math.Min(v.X, area.ActualWidth - _screenRect.Right));
                v.Y = Math.Max(-_screenRect.Top, Math.Min(v.Y, area.ActualHeight - _screenRect.Bottom));
            }
            // Both rects move by the same vector, so the grab area stays aligned with the frame.
            // _paz is not changed by a drag.
            _screenRect.Offset(v);
            if (!_innerGrabRect.IsEmpty)
                _innerGrabRect.Offset(v);
            InvalidateArrange();
            InvalidateVisual();
        }

        private void OnMoveThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Fires once per finished drag, even when the drag moved nothing.
            if (PAZSetCustomEvent != null)
                PAZSetCustomEvent();
        }
    }
}
