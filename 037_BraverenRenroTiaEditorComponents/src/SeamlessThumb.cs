/*
 * Shows a draggable handle on a Canvas whose centre (X, Y) and size (ThumbSize) are stored as
 * percentages of that canvas, and turns them into pixel layout whenever any of them changes or the
 * control loads. While dragging, each mouse movement is converted into a percentage offset and
 * sent to the model's SetPosition, keyed by the thumb's Tag. The drag start and end set and clear
 * the model's Changing flag around these updates. The class never assigns X or Y itself; it only
 * reports new positions to the model. When no drag holds mouse capture, the mouse wheel asks the
 * model to resize the thumb by 5 up or down.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class SeamlessThumb : Thumb
    {
        /// <summary>
        /// Wires the three drag phases and the wheel handler, and loads the closed-hand and
        /// open-hand cursors from application resource streams; the open hand is shown until a drag
        /// moves.
        /// </summary>
        public SeamlessThumb()
        {
            this.Loaded += new RoutedEventHandler(OnLoaded);

            DragStarted += new DragStartedEventHandler(ThumbDragStarted);
            DragDelta += new DragDeltaEventHandler(ThumbDrag);
            DragCompleted += new DragCompletedEventHandler(ThumbDragCompleted);
            Uri o = new Uri("pack://application:,,,/X_MovieEditorComponents;component/Preview/Cursor/closedhand.cur");
            System.Windows.Resources.StreamResourceInfo sri = Application.GetResourceStream(o);
            _closeHandCursor = new Cursor(sri.Stream);
            o = new Uri("pack://application:,,,/X_MovieEditorComponents;component/Preview/Cursor/openhand.cur");
            sri = Application.GetResourceStream(o);
            _openHandCursor = new Cursor(sri.Stream);
            this.Cursor = _openHandCursor;

            MouseWheel += SeamlessThumb_MouseWheel;
        }

        /// <summary>
        /// Null unless DataContext is a SeamlessTransitionView whose Model is a
        /// SeamlessTransitionModel.
        /// </summary>
        private SeamlessTransitionModel Model
        {
            get
            {
                if (DataContext is SeamlessTransitionView)
                    return (DataContext as SeamlessTransitionView).Model as SeamlessTransitionModel;
                return null;
            }
        }

        /// <summary>
        /// Horizontal centre as a percentage of canvas width; Y is the same for height.
        /// </summary>
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(Double), typeof(SeamlessThumb),
            new PropertyMetadata((Double)0, OnPositionChanged));

        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(Double), typeof(SeamlessThumb),
            new PropertyMetadata((Double)0, OnPositionChanged));

        /// <summary>
        /// A percentage applied separately to canvas width and height, so the thumb keeps the
        /// canvas's aspect ratio.
        /// </summary>
        public static readonly DependencyProperty ThumbSizeProperty = DependencyProperty.Register("ThumbSize", typeof(Double),
            typeof(SeamlessThumb), new PropertyMetadata((Double)0, OnPositionChanged));
        public double X
        {
            get { return (double)GetValue(XProperty); }
            set
            {
                SetValue(XProperty, value);
            }
        }
        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set
            {
                SetValue(YProperty, value);
            }
        }

        public double ThumbSize
        {
            get { return (double)GetValue(ThumbSizeProperty); }
            set
            {
                SetValue(ThumbSizeProperty, value);
            }
        }

        private Cursor _closeHandCursor = null;
        private Cursor _openHandCursor = null;
        /// <summary>
        /// Shared by X, Y and ThumbSize, so a change to any of them recomputes the whole layout.
        /// </summary>
        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var thumb = d as SeamlessThumb;
            if (thumb != null)
            {
                thumb.ResetPlace();
            }
        }

        /// <summary>
        /// Example: a 400x200 canvas with X=50, Y=25, ThumbSize=10 gives Width 40, Height 20, Left
        /// 200-20=180, Top 50-10=40. Returns early when the parent is not a Canvas or has no width
        /// yet.
        /// </summary>
        public void ResetPlace()
        {
            var canvas = this.Parent as Canvas;
            if (canvas == null || canvas.ActualWidth == 0)
                return;
            this.Width = canvas.ActualWidth * ThumbSize / 100;
            this.Height = canvas.ActualHeight * ThumbSize / 100;
            Canvas.SetLeft(this, X * canvas.ActualWidth / 100 - this.Width / 2);
            Canvas.SetTop(this, Y * canvas.ActualHeight / 100 - this.Height / 2);

            Canvas.SetRight(this, X * canvas.ActualWidth / 100 + this.Width / 2);
            Canvas.SetBottom(this, Y * canvas.ActualHeight / 100 + this.Height / 2);
        }

        public void OnLoaded(object sender, RoutedEventArgs e)
        {
            ResetPlace();
        }

        /// <summary>
        /// Last mouse point in canvas coordinates; it is reset after every delta, so each delta
        /// measures only the movement since the previous one.
        /// </summary>
        Point PStart;


        /// <summary>
        /// _isMouseDown becomes true only if capture succeeds, and that flag is what disables wheel
        /// resizing during a drag.
        /// </summary>
        private void ThumbDragStarted(object sender, DragStartedEventArgs e)
        {
            if (Model != null)
                Model.Changing = true;
            PStart = Mouse.GetPosition(this.Parent as Canvas);
            bool ret = Mouse.Capture(this);
            if (ret == true)
                _isMouseDown = true;
        }


        private void ThumbDrag(object sender, DragDeltaEventArgs e)
        {
            Canvas canvas = this.Parent as Canvas;
            Point m = Mouse.GetPosition(this.Parent as Canvas);

            // A reading of exactly (0,0) is skipped without updating PStart, so the next delta is
            // measured from the older point.
            if (m.X == 0 && m.Y == 0)
            { 
                return;
            }           
            // Example: on a 400-pixel-wide canvas, a 20-pixel move gives dx=0.05, and the new X
            // sent is X+5.
            var dx = (m.X - PStart.X) / canvas.ActualWidth;
            var dy = (m.Y - PStart.Y) / canvas.ActualHeight;
            // Passes true for positions sent during the drag; ThumbDragCompleted sends false.
            Model.SetPosition(this.Tag as string, X + dx * 100, Y + dy * 100, true);
            PStart = Mouse.GetPosition(this.Parent as Canvas);
            this.Cursor = _closeHandCursor;
        }

        /// <summary>
        /// Sends one last position using the movement since the previous delta, then clears
        /// Changing, releases capture and restores the open-hand cursor.
        /// </summary>
        private void ThumbDragCompleted(object sender, DragCompletedEventArgs e)
        {
            Canvas canvas = this.Parent as Canvas;
            Point m = Mouse.GetPosition(this.Parent as Canvas);         
            var dx = (m.X - PStart.X) / canvas.ActualWidth;
            var dy = (m.Y - PStart.Y) / canvas.ActualHeight;
            Model.SetPosition(this.Tag as string, X + dx * 100, Y + dy * 100, false);
            if (Model != null)
                Model.Changing = false;
            this.ReleaseMouseCapture();
            _isMouseDown = false;
            this.Cursor = _openHandCursor;
        }

        private bool _isMouseDown = false;
        /// <summary>
        /// Only the sign of Delta matters: negative sends -5, positive sends +5, and zero sends
        /// nothing.
        /// </summary>
        void SeamlessThumb_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (_isMouseDown == false)
            {
                if (e.Delta < 0)
                { 
                    Model.SetSize(this.Tag as string, -5);
                }
                else if(e.Delta > 0)
                {
                    Model.SetSize(this.Tag as string, 5);
                }
            }
        }

        protected override void OnLostMouseCapture(MouseEventArgs e)
        {
            base.OnLostMouseCapture(e);
        }
    }

}
