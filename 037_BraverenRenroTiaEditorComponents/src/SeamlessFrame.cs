/*
 * Draws a yellow guide overlay for a seamless transition type: a dashed rectangle in the middle of
 * the control, split by a solid line through its centre, laid out horizontally or vertically
 * depending on the type. All five dependency properties share the NeedRefresh callback. Setting
 * any of them, from code or through a binding, invalidates the control so that WPF calls OnRender
 * again. All geometry is a fraction of ActualWidth and ActualHeight, so the overlay scales with
 * the control's size.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class SeamlessFrame : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; the dependency properties below
        /// notify through their metadata callback instead of this event.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        { if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName)); }

        public SeamlessFrame()
            : base()
        {
        }

        /// <summary>
        /// Stored as an int and cast to SeamlessTransitionTypeEnum in OnRender, so any value that
        /// matches no handled member leaves the control blank; the default is 0.
        /// </summary>
        public static readonly DependencyProperty SeamlessTypeProperty =
            DependencyProperty.Register("SeamlessType", typeof(int), typeof(SeamlessFrame), new PropertyMetadata(0, NeedRefresh));
        public int SeamlessType
        {
            get { return (int)GetValue(SeamlessTypeProperty); }
            set { SetValue(SeamlessTypeProperty, value); }
        }

        /// <summary>
        /// AX, AY, BX and BY all default to 0.0; changing any of them requests a redraw through
        /// NeedRefresh.
        /// </summary>
        public static readonly DependencyProperty AXProperty =
            DependencyProperty.Register("AX", typeof(double), typeof(SeamlessFrame), new PropertyMetadata(0.0, NeedRefresh));
        public double AX
        {
            get { return (double)GetValue(AXProperty); }
            set { SetValue(AXProperty, value); }
        }

        public static readonly DependencyProperty AYProperty =
            DependencyProperty.Register("AY", typeof(double), typeof(SeamlessFrame), new PropertyMetadata(0.0, NeedRefresh));
        public double AY
        {
            get { return (double)GetValue(AYProperty); }
            set { SetValue(AYProperty, value); }
        }

        public static readonly DependencyProperty BXProperty =
            DependencyProperty.Register("BX", typeof(double), typeof(SeamlessFrame), new PropertyMetadata(0.0, NeedRefresh));
        public double BX
        {
            get { return (double)GetValue(BXProperty); }
            set { SetValue(BXProperty, value); }
        }

        public static readonly DependencyProperty BYProperty =
            DependencyProperty.Register("BY", typeof(double), typeof(SeamlessFrame), new PropertyMetadata(0.0, NeedRefresh));
        public double BY
        {
            get { return (double)GetValue(BYProperty); }
            set { SetValue(BYProperty, value); }
        }



        /// <summary>
        /// Resolves the model through the DataContext and returns null unless the DataContext is a
        /// SeamlessTransitionView whose Model is a SeamlessTransitionModel.
        /// </summary>
        private SeamlessTransitionModel Model
        {
            get
            {
                SeamlessTransitionView view = DataContext as SeamlessTransitionView;
                if (view != null)
                    return view.Model as SeamlessTransitionModel;
                return null;
            }
        }
        /// <summary>
        /// InvalidateVisual only schedules a new render pass; the drawing itself happens later in
        /// OnRender on the UI thread.
        /// </summary>
        private void Refresh()
        {
            this.InvalidateVisual();
        }
        /// <summary>
        /// Both pens are built anew on each render pass, 1 unit thick, and share one yellow brush;
        /// pen1 is dashed for the outline and pen2 solid for the divider.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            Brush penBrush = new SolidColorBrush(System.Windows.Media.Colors.Yellow);
            Pen pen1 = new Pen(penBrush, 1);
            pen1.DashStyle = DashStyles.Dash;
            Pen pen2 = new Pen(penBrush, 1);
            pen2.DashStyle = DashStyles.Solid;

            SeamlessTransitionTypeEnum type = (SeamlessTransitionTypeEnum)SeamlessType;
            switch (type)
            {
                // Any type value not listed in either group returns here before anything is drawn.
                default:
                    return;
                // Horizontal group: the rectangle spans the middle half of the width and the
                // middle quarter of the height, split by a vertical line at the centre. For a 400
                // x 200 control it runs from (100, 75) to (300, 125), and the line runs from (200,
                // 75) to (200, 125).
                case SeamlessTransitionTypeEnum.ExpandHorizontal:
                case SeamlessTransitionTypeEnum.CompactHorizontal:
                case SeamlessTransitionTypeEnum.ExpandRotate:
                case SeamlessTransitionTypeEnum.CompactRotate:
                    drawingContext.DrawRectangle(null, pen1, new Rect(
                        new Point(0.25 * ActualWidth, 0.375 * ActualHeight), new Point(0.75 * ActualWidth, 0.625 * ActualHeight)));
                    drawingContext.DrawLine(pen2, new Point(0.5 * ActualWidth, 0.375 * ActualHeight), new Point(0.5 * ActualWidth, 0.625 * ActualHeight));
                    break;
                // Vertical group mirrors the horizontal one: the middle quarter of the width by
                // the middle half of the height, split by a horizontal line at mid-height.
                case SeamlessTransitionTypeEnum.ExpandVertical:
                case SeamlessTransitionTypeEnum.CompactVertical:
                case SeamlessTransitionTypeEnum.PushUp:
                case SeamlessTransitionTypeEnum.PushDown:
                    drawingContext.DrawRectangle(null, pen1, new Rect(
                        new Point(0.375 * ActualWidth, 0.25 * ActualHeight), new Point(0.625 * ActualWidth, 0.75 * ActualHeight)));
                    drawingContext.DrawLine(pen2, new Point(0.375 * ActualWidth, 0.5 * ActualHeight), new Point(0.625 * ActualWidth, 0.5 * ActualHeight));
                    break;
            }

            Point ptA = new Point();
            Point ptB = new Point();
            switch (type)
            {
                default:
                    return;
                case SeamlessTransitionTypeEnum.ExpandHorizontal:
                case SeamlessTransitionTypeEnum.ExpandRotate:
                    ptA = new Point(0.375 * ActualWidth, 0.5 * ActualHeight);
                    ptB = new Point(0.625 * ActualWidth, 0.5 * ActualHeight);
                    break;
                case SeamlessTransitionTypeEnum.CompactHorizontal:
                case SeamlessTransitionTypeEnum.CompactRotate:
                    ptB = new Point(0.375 * ActualWidth, 0.5 * ActualHeight);
                    ptA = new Point(0.625 * ActualWidth, 0.5 * ActualHeight);
                    break;
                case SeamlessTransitionTypeEnum.ExpandVertical:
                case SeamlessTransitionTypeEnum.PushUp:
                    ptA = new Point(0.5 * ActualWidth, 0.375 * ActualHeight);
                    ptB = new Point(0.5 * ActualWidth, 0.625 * ActualHeight);
                    break;
                case SeamlessTransitionTypeEnum.CompactVertical:
                case SeamlessTransitionTypeEnum.PushDown:
                    ptB = new Point(0.5 * ActualWidth, 0.375 * ActualHeight);
                    ptA = new Point(0.5 * ActualWidth, 0.625 * ActualHeight);
                    break;
            }
        }
        /// <summary>
        /// Shared change callback for all five dependency properties; the cast check keeps it from
        /// acting on any other DependencyObject.
        /// </summary>
        private static void NeedRefresh(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SeamlessFrame frame = d as SeamlessFrame;
            if (frame != null)
            {
                frame.Refresh();
            }
        }

    }
}
