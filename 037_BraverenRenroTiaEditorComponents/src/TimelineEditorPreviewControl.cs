/*
 * Composes the preview surface in code and routes pointer input to the TimelineEditorPreviewView
 * in DataContext. All layers sit in one grid sized by the view. pivotCanvas is given that same
 * size, so positions taken against it are in the coordinates the view uses for its overlays.
 * Double clicks and left-button releases go to the view. The pivot marker runs its own
 * capture-based drag that previews each move and commits on release.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The timeline preview's control, bound to its TimelineEditorPreviewView: the player content
    /// in a scrollable grid of the view's zoomed size, with the picture-in-picture, pivot, snipping
    /// and straighten layers over it.
    /// </summary>
    public class TimelineEditorPreviewControl : UserControl
    {
        /// <summary>
        /// canvasRect is the control's root. The other layers are children of an inner grid inside
        /// the scroll viewer and are added in this order, so later ones draw on top, with
        /// pivotCanvas uppermost.
        /// </summary>
        internal readonly Grid canvasRect = new Grid();
        internal readonly ContentControl previewContentControl = new ContentControl();
        internal readonly Canvas StraightenCanvas = new Canvas();
        internal readonly SnippingCanvas snippingCanvas = new SnippingCanvas();
        internal readonly PipCanvas pipCanvas = new PipCanvas();
        internal readonly Canvas pivotCanvas = new Canvas();

        private readonly Ellipse _pivot = new Ellipse();
        /// <summary>
        /// _isPivotDragging is true only while the marker holds mouse capture. _pivotGrabOffset is
        /// the pointer's offset from the marker centre at the moment of the grab.
        /// </summary>
        private bool _isPivotDragging;
        private Vector _pivotGrabOffset;

        public TimelineEditorPreviewControl()
        {
            Focusable = true;
            // One converter instance is shared by the visibility bindings. pipCanvas's Visibility
            // binding uses none, so PipVis is bound as it is.
            BooleanToVisibilityConverter visible = new BooleanToVisibilityConverter();

            Grid content = new Grid();
            // The grid takes the view's zoomed size, so the scroll viewer needs to scroll whenever
            // that size exceeds the space available.
            content.SetBinding(WidthProperty, new Binding("PreviewGridWidth"));
            content.SetBinding(HeightProperty, new Binding("PreviewGridHeight"));
            content.Children.Add(previewContentControl);

            StraightenCanvas.SetBinding(VisibilityProperty, new Binding("IsStraightenCanvasVis") { Converter = visible });
            content.Children.Add(StraightenCanvas);

            snippingCanvas.SetBinding(SnippingCanvas.FitZoomProperty, new Binding("FitZoom"));
            snippingCanvas.SetBinding(SnippingCanvas.OriginalContentSizeProperty, new Binding("PreviewContentSize"));
            snippingCanvas.SetBinding(VisibilityProperty, new Binding("SnippingVis") { Converter = visible });
            content.Children.Add(snippingCanvas);

            pipCanvas.SetBinding(PipCanvas.FitZoomProperty, new Binding("FitZoom"));
            pipCanvas.SetBinding(PipCanvas.OriginalContentSizeProperty, new Binding("PreviewContentSize"));
            pipCanvas.SetBinding(VisibilityProperty, new Binding("PipVis"));
            content.Children.Add(pipCanvas);

            // The pivot marker: a circle of PivotRadius whose top-left corner the view places at
            // (PivotLeft, PivotTop); dragging it moves the clip's pivot point.
            _pivot.Stroke = Brushes.White;
            _pivot.Fill = Brushes.Transparent;
            _pivot.StrokeThickness = 2;
            _pivot.Cursor = Cursors.SizeAll;
            // The binding gives a radius and the ellipse needs a diameter: PivotRadius 10 gives a
            // 20 by 20 circle.
            _pivot.SetBinding(WidthProperty, new Binding("PivotRadius") { Converter = new DiameterConverter() });
            _pivot.SetBinding(HeightProperty, new Binding("PivotRadius") { Converter = new DiameterConverter() });
            _pivot.SetBinding(Canvas.LeftProperty, new Binding("PivotLeft"));
            _pivot.SetBinding(Canvas.TopProperty, new Binding("PivotTop"));
            _pivot.MouseLeftButtonDown += OnPivotMouseLeftButtonDown;
            _pivot.MouseMove += OnPivotMouseMove;
            _pivot.MouseLeftButtonUp += OnPivotMouseLeftButtonUp;
            pivotCanvas.Children.Add(_pivot);
            // Sized like the content grid, so e.GetPosition(pivotCanvas) yields grid coordinates.
            pivotCanvas.SetBinding(WidthProperty, new Binding("PreviewGridWidth"));
            pivotCanvas.SetBinding(HeightProperty, new Binding("PreviewGridHeight"));
            pivotCanvas.SetBinding(VisibilityProperty, new Binding("PivotVis") { Converter = visible });
            content.Children.Add(pivotCanvas);

            ScrollViewer scroller = new ScrollViewer();
            scroller.SetBinding(ScrollViewer.HorizontalScrollBarVisibilityProperty, new Binding("PreviewScrollBarVis"));
            scroller.SetBinding(ScrollViewer.VerticalScrollBarVisibilityProperty, new Binding("PreviewScrollBarVis"));
            scroller.Content = content;
            canvasRect.Children.Add(scroller);
            Content = canvasRect;

            MouseDoubleClick += UserControl_MouseDoubleClick;
            // This is a tunnelling preview event, so the release reaches the view before the pivot
            // marker marks its own button-up handled. The view is therefore also told about the
            // release that ends a pivot drag, before that drag is committed.
            PreviewMouseLeftButtonUp += UserControl_PreviewMouseLeftButtonUp;
        }

        private TimelineEditorPreviewView View
        {
            get { return DataContext as TimelineEditorPreviewView; }
        }

        /// <summary>
        /// A double click on the preview hands the point and the content frame to the view (also
        /// called by the picture-in-picture canvas for clicks it does not use itself).
        /// </summary>
        public void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            TimelineEditorPreviewView view = View;
            if (view == null)
                return;
            Rect contentRect;
            // CalcContentRect fills in the content frame, which is passed on with the point in
            // pivotCanvas coordinates.
            view.CalcContentRect(out contentRect);
            view.OnPreviewDoubleClick(e.GetPosition(pivotCanvas), contentRect);
        }

        private void UserControl_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            TimelineEditorPreviewView view = View;
            if (view != null)
                view.OnPreviewLeftMouseUp(e.GetPosition(pivotCanvas), pivotCanvas.ActualWidth, pivotCanvas.ActualHeight);
        }

        private void OnPivotMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The pivot follows the pointer from where it was grabbed, not from its centre.
            Point center = new Point(Canvas.GetLeft(_pivot) + _pivot.ActualWidth / 2, Canvas.GetTop(_pivot) + _pivot.ActualHeight / 2);
            // For example, a 20-wide marker at Left 100, Top 50 has its centre at (110, 60). A
            // press at (113, 58) stores the offset (3, -2), and each later pointer position minus
            // that offset gives the centre the drag implies.
            _pivotGrabOffset = e.GetPosition(pivotCanvas) - center;
            // CaptureMouse returns false if capture fails, and then no drag starts. While the
            // marker holds capture, moves and the button-up keep reaching it even after the
            // pointer leaves the circle.
            _isPivotDragging = _pivot.CaptureMouse();
            // Marked handled so the press does not bubble on to the rest of the control.
            e.Handled = true;
        }

        private void OnPivotMouseMove(object sender, MouseEventArgs e)
        {
            // Moves over the marker outside a drag are ignored.
            if (_isPivotDragging)
                MovePivot(e.GetPosition(pivotCanvas) - _pivotGrabOffset, false);
        }

        private void OnPivotMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (!_isPivotDragging)
                return;
            // A button-up without a prior successful capture does nothing. Otherwise the drag ends
            // and the final position is applied once with commit set.
            _isPivotDragging = false;
            _pivot.ReleaseMouseCapture();
            MovePivot(e.GetPosition(pivotCanvas) - _pivotGrabOffset, true);
            e.Handled = true;
        }

        /// <summary>
        /// While dragging the pivot is previewed; on release it is committed.
        /// </summary>
        private void MovePivot(Point pt, bool commit)
        {
            TimelineEditorPreviewView view = View;
            if (view == null)
                return;
            // The view turns the centre point into interpolation actions, and SetPropertyByAction
            // applies them. Commit is false on every move and true only once, on release, which is
            // also the only time RefreshPivotPoint runs.
            List<OperatorInterpolationAction> actions = view.GetPivotPointActions(pt);
            view.SetPropertyByAction(actions, commit);
            if (commit)
                view.RefreshPivotPoint();
        }

        /// <summary>
        /// Radius to diameter.
        /// </summary>
        private class DiameterConverter : IValueConverter
        {
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // A value that is not a double, such as null before the binding resolves, becomes
                // 0.
                return (value is double ? (double)value : 0.0) * 2;
            }

            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The binding is one-way in effect: values written back are ignored.
                return Binding.DoNothing;
            }
        }
    }
}
