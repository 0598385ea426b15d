/*
 * A WPF control that lets the user drag out a time range across a visible time window and draws a
 * highlighted band over that range. A left press on a Border captures the mouse and sets both
 * range ends to the press time. Each move, and the release, maps the pointer back to time, puts
 * the two ends in order, clamps them to the window and stores them in NoiseProfileStartTime and
 * NoiseProfileEndTime. Changes to those properties, to the window, to the control's size or to its
 * visibility all lead to UpdateSelectAreaOnPropertyChanged, which maps times to pixels and sets
 * the band's margin and width.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// NoiseProfileSelcetControl.xaml 的交互逻辑
    /// </summary>
    public partial class NoiseProfileSelcetControl : UserControl
    {
        /// <summary>
        /// Set only between a left press and its release on a Border; MouseMove does nothing while
        /// it is false.
        /// </summary>
        bool _isMouseCapture = false;
        /// <summary>
        /// Press position in control pixels; it is turned back into a time on every move using the
        /// current window, so the anchor is a screen position, not a fixed time.
        /// </summary>
        Point _selectStartPoint = new Point();
        public NoiseProfileSelcetControl()
        {
            InitializeComponent();
            // The pixel mapping depends on ActualWidth, so a resize must redraw the band; a
            // visibility change redraws it or hides it.
            this.SizeChanged += new SizeChangedEventHandler(OnControlSizeChanged);
            this.IsVisibleChanged += new DependencyPropertyChangedEventHandler(OnVisibleChanged);
        }

        private void NoiseSelectBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Only presses and releases whose original source is a Border start or end a drag.
            if (e.OriginalSource is Border)
            {
                e.Handled = true;
                (e.OriginalSource as Border).ReleaseMouseCapture();
                _isMouseCapture = false;
                // Release works like a final move: the anchor and release times are ordered and
                // clamped before they are stored.
                double endTime = this.PointToTime(e.GetPosition(this));
                double startTime = this.PointToTime(_selectStartPoint);
                RecalculateStartTimeAndEndTime(startTime, endTime);
                UpdateSelectAreaOnPropertyChanged();
            }
        }

        private void NoiseSelectBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Border)
            {
                // The band is made visible before the range exists; the redraw below may hide it
                // again if the range lies outside the window.
                this.ChangeSelectAreaToVisible();
                (e.OriginalSource as Border).CaptureMouse();
                _isMouseCapture = true;
                // Both ends start at the press time, so the range has zero width until the pointer
                // moves. Each set fires NoiseProfileTimeChanged, so the band is redrawn several
                // times per press.
                this.NoiseProfileStartTime = this.PointToTime(e.GetPosition(this));
                this.NoiseProfileEndTime = this.PointToTime(e.GetPosition(this));
                _selectStartPoint = e.GetPosition(this);
                UpdateSelectAreaOnPropertyChanged();
                e.Handled = true;
            }
        }
        private void NoiseSelectBorder_MouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseCapture == true)
            {
                double endTime = this.PointToTime(e.GetPosition(this));
                double startTime = this.PointToTime(_selectStartPoint);
                RecalculateStartTimeAndEndTime(startTime, endTime);
                UpdateSelectAreaOnPropertyChanged();
            }
        }
        private void OnControlSizeChanged(object sender, EventArgs e)
        {
            UpdateSelectAreaOnPropertyChanged();
        }
        private void OnVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateSelectAreaOnPropertyChanged();
        }

        /// <summary>
        /// Only X is used: the band starts at the smaller X and spans the distance. For example,
        /// start 120 and end 40 give a left margin of 40 and a width of 80, with a 5-pixel inset at
        /// top and bottom.
        /// </summary>
        private void UpdateSelectArea(Point startPoint, Point endPoint)
        {
            Thickness thickness;
            if (startPoint.X > endPoint.X)
            {
                thickness = new Thickness(endPoint.X, 5, 0, 5);
            }
            else
            {
                thickness = new Thickness(startPoint.X, 5, 0, 5);
            }

            SelectAreaGrid.Margin = thickness;
            SelectAreaGrid.Width = Math.Abs(startPoint.X - endPoint.X);
        }
        private void ChangeSelectAreaToVisible()
        {
            SelectAreaGrid.Visibility = Visibility.Visible;
            SelectAreaLeft.Visibility = Visibility.Visible;
            SelectAreaRight.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Public, so callers can force a redraw. It hides the band when the control is hidden or
        /// when the range does not overlap the window.
        /// </summary>
        public void UpdateSelectAreaOnPropertyChanged()
        {
            if (IsSelectAreaNeedShow() == false)
            {
                SelectAreaGrid.Visibility = Visibility.Hidden;
                return;
            }
            this.ChangeSelectAreaToVisible();
            double startPoint = TimeToPoint(NoiseProfileStartTime);
            double endPoint = TimeToPoint(NoiseProfileEndTime);
            // NaN comes from TimeToPoint when VisibleTimeSpan is zero and the time equals
            // VisibleStartTime (0/0), or when a stored time is NaN. In that case the band keeps
            // its previous geometry.
            if (double.IsNaN(startPoint) || double.IsNaN(endPoint))
            {
                return;
            }
            // TimeToPoint gives -0.1 for times before the window and ActualWidth+0.1 for times
            // after it, so these tests hide the edge marker on any side where the range runs out
            // of view.
            if (startPoint < 0)
            {
                SelectAreaLeft.Visibility = Visibility.Hidden;
            }
            if (endPoint > ActualWidth)
            {
                SelectAreaRight.Visibility = Visibility.Hidden;
            }

            UpdateSelectArea(new Point(startPoint, 0), new Point(endPoint, 0));
        }

        private bool IsSelectAreaNeedShow()
        {
            if (Visibility == Visibility.Hidden || Visibility == Visibility.Collapsed)
            {
                return false;
            }
            // The range is shown if it overlaps the window at all. With a window of 10..20, a
            // range of 5..12 is shown, but 21..25 is not.
            if (NoiseProfileEndTime < VisibleStartTime || NoiseProfileStartTime > VisibleStartTime + VisibleTimeSpan)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Times outside the window map to just past the nearest edge rather than to their true
        /// pixel, so a range cut off by scrolling reaches the edge. Example: window start 10, span
        /// 20, width 400, time 15 gives 5/20*400 = 100.
        /// </summary>
        private double TimeToPoint(double Time)
        {
            if (Time < VisibleStartTime)
            {
                return -0.1;
            }
            else if (Time > VisibleStartTime + VisibleTimeSpan)
            {
                return ActualWidth + 0.1;
            }

            return (Time - VisibleStartTime) / VisibleTimeSpan * ActualWidth;
        }

        private double PointToTime(Point point)
        {
            // Inverse of TimeToPoint without clamping. With the same example, X=100 gives
            // 100/400*20+10 = 15. A zero ActualWidth yields infinity or NaN.
            double time = point.X / ActualWidth * VisibleTimeSpan + VisibleStartTime;
            return time;
        }

        /// <summary>
        /// Orders the two times and clamps them to the window, so a drag past either edge stops at
        /// that edge. For example, with a window of 10..30, an anchor at 25 and the pointer at time
        /// 5, the range becomes start 10 and end 25.
        /// </summary>
        private void RecalculateStartTimeAndEndTime(double startTime, double endTime)
        {
            double maxTime = startTime > endTime ? startTime : endTime;
            double minTime = startTime <= endTime ? startTime : endTime;
            if (maxTime > VisibleStartTime + VisibleTimeSpan)
            {
                maxTime = VisibleStartTime + VisibleTimeSpan;
            }
            if (minTime < VisibleStartTime)
            {
                minTime = VisibleStartTime;
            }

            // Each assignment triggers a redraw. After the first one the start can briefly lie
            // past the old end, but the second redraw uses both final values.
            this.NoiseProfileStartTime = minTime;
            this.NoiseProfileEndTime = maxTime;
        }

        /// <summary>
        /// 可视片段开始时间
        /// </summary>
        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        public static readonly DependencyProperty VisibleStartTimeProperty =
            DependencyProperty.Register("VisibleStartTime", typeof(double),
            typeof(NoiseProfileSelcetControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(VisibleTimeChanged)));

        /// <summary>
        /// Shared by VisibleStartTime and VisibleTimeSpan, so scrolling or zooming the window moves
        /// the band.
        /// </summary>
        private static void VisibleTimeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            NoiseProfileSelcetControl control = o as NoiseProfileSelcetControl;
            if (control != null)
            {
                control.UpdateSelectAreaOnPropertyChanged();
            }
        }

        /// <summary>
        /// 可视片段持续时间
        /// </summary>
        public double VisibleTimeSpan
        {
            get { return (double)GetValue(VisbleTimeSpanProperty); }
            set { SetValue(VisbleTimeSpanProperty, value); }
        }
        public static readonly DependencyProperty VisbleTimeSpanProperty =
            DependencyProperty.Register("VisibleTimeSpan", typeof(double),
            typeof(NoiseProfileSelcetControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(VisibleTimeChanged)));

        /// <summary>
        /// 片段持续时间
        /// </summary>
        public double TotalDuration
        {
            get { return (double)GetValue(TotalDurationProperty); }
            set { SetValue(TotalDurationProperty, value); }
        }
        /// <summary>
        /// Unlike the other time properties it has no change callback, so changing it does not
        /// redraw the band.
        /// </summary>
        public static readonly DependencyProperty TotalDurationProperty =
            DependencyProperty.Register("TotalDuration", typeof(double),
            typeof(NoiseProfileSelcetControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, null));


        public double NoiseProfileStartTime
        {
            get { return (double)GetValue(NoiseProfileStartTimeProperty); }
            set { SetValue(NoiseProfileStartTimeProperty, value); }
        }
        public static readonly DependencyProperty NoiseProfileStartTimeProperty =
            DependencyProperty.Register("NoiseProfileStartTime", typeof(double),
            typeof(NoiseProfileSelcetControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(NoiseProfileTimeChanged)));

        public double NoiseProfileEndTime
        {
            get { return (double)GetValue(NoiseProfileEndTimeProperty); }
            set { SetValue(NoiseProfileEndTimeProperty, value); }
        }
        public static readonly DependencyProperty NoiseProfileEndTimeProperty =
            DependencyProperty.Register("NoiseProfileEndTime", typeof(double),
            typeof(NoiseProfileSelcetControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(NoiseProfileTimeChanged)));

        /// <summary>
        /// Shared by both range ends. It also runs when the drag handlers set them, which is how
        /// the band follows the pointer.
        /// </summary>
        private static void NoiseProfileTimeChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            NoiseProfileSelcetControl control = o as NoiseProfileSelcetControl;
            if (control != null)
            {
                control.UpdateSelectAreaOnPropertyChanged();
            }
        }
    }
}
