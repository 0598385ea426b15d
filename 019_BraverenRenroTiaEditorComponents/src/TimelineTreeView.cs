/*
 * A tree view that doubles as a timeline scrubber. Pressing the left button captures the mouse and
 * starts a dispatcher timer. While the button is held, each tick maps the pointer's X position
 * onto the visible time window, clamps it to StartPos..EndPos and sends the time as a string to
 * SeekCommand. StartPos and EndPos drive VisibleStartTime and VisibleTimespan through change
 * callbacks. A ScrollViewer subclass alongside it ignores key presses.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Braveren.AppFramework.WPF;

using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class TimelineTreeView : BraverenTreeView
    {
        /// <summary>
        /// VisibleStartTime and VisibleTimespan define the time range spread across the control's
        /// ActualWidth. AffectsRender makes the control redraw when either one changes.
        /// </summary>
        public static readonly DependencyProperty VisibleStartTimeProperty =
            DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(TimelineTreeView),
            new FrameworkPropertyMetadata(0.0,
            FrameworkPropertyMetadataOptions.AffectsRender, null));
        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        public static readonly DependencyProperty VisibleTimespanProperty =
            DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(TimelineTreeView),
            new FrameworkPropertyMetadata(10.0,
            FrameworkPropertyMetadataOptions.AffectsRender, null));
        public double VisibleTimespan
        {
            get { return (double)GetValue(VisibleTimespanProperty); }
            set { SetValue(VisibleTimespanProperty, value); }
        }

        public static readonly DependencyProperty StartPosProperty =
            DependencyProperty.Register("StartPos", typeof(double), typeof(TimelineTreeView),
            new FrameworkPropertyMetadata(0.0,
            FrameworkPropertyMetadataOptions.None, OnStartPosChanged));
        public double StartPos
        {
            get { return (double)GetValue(StartPosProperty); }
            set { SetValue(StartPosProperty, value); }
        }

        /// <summary>
        /// Either end of the range changing recomputes the visible window, so the two stay in step
        /// with StartPos and EndPos.
        /// </summary>
        private static void OnStartPosChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineTreeView tree = d as TimelineTreeView;
            if (tree != null)
            {
                tree.UpdateVisibleTimeSpan();
            }
        }

        public static readonly DependencyProperty EndPosProperty =
            DependencyProperty.Register("EndPos", typeof(double), typeof(TimelineTreeView),
            new FrameworkPropertyMetadata(0.0,
            FrameworkPropertyMetadataOptions.None, OnEndPosChanged));
        public double EndPos
        {
            get { return (double)GetValue(EndPosProperty); }
            set { SetValue(EndPosProperty, value); }
        }

        private static void OnEndPosChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineTreeView tree = d as TimelineTreeView;
            if (tree != null)
            {
                tree.UpdateVisibleTimeSpan();
            }
        }

        /// <summary>
        /// The span has a floor of 1.0, so an empty or inverted range still gives a positive width.
        /// For example, StartPos 5 and EndPos 5 give a span of 1, while StartPos 2 and EndPos 12
        /// give a span of 10 starting at 2.
        /// </summary>
        private void UpdateVisibleTimeSpan()
        {
            VisibleTimespan = Math.Max(1.0, EndPos- StartPos);
            VisibleStartTime = StartPos;
        }

        public static readonly DependencyProperty IsScrubbingProperty =
            DependencyProperty.Register("IsScrubbing", typeof(bool), typeof(TimelineTreeView),
            new FrameworkPropertyMetadata(false,
            FrameworkPropertyMetadataOptions.None, null));
        public bool IsScrubbing
        {
            get { return (bool)GetValue(IsScrubbingProperty); }
            set { SetValue(IsScrubbingProperty, value); }
        }

        public static readonly DependencyProperty SeekCommandProperty =
            DependencyProperty.Register("SeekCommand", typeof(ICommand), typeof(TimelineTreeView));
        public ICommand SeekCommand
        {
            get { return (ICommand)GetValue(SeekCommandProperty); }
            set { SetValue(SeekCommandProperty, value); }
        }

        /// <summary>
        /// NaN equals no value, including itself, so the first sample after a press always seeks.
        /// </summary>
        private double _prevPos = Double.NaN;
        public TimelineTreeView()
        {
            // This constructor overload creates a running timer that ticks about every 30 ms at
            // Send priority on this control's dispatcher. Stop keeps it idle until a press.
            _Timer = new System.Windows.Threading.DispatcherTimer(
                    TimeSpan.FromSeconds(0.03),
                    System.Windows.Threading.DispatcherPriority.Send,
                    new EventHandler(OnTimerChange),
                    this.Dispatcher);
            _Timer.Stop();
        }

        private Cursor _cursor;
        private System.Windows.Threading.DispatcherTimer _Timer;
        /// <summary>
        /// Counts the timer ticks still to be ignored before continuous tracking begins.
        /// </summary>
        private int _TimerSkipCnt;
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            // mouse capture - to get MouseLeftButtonUp when mouse goes outside
            CaptureMouse();

            // change cursor to scrub
            _cursor = this.Cursor;
            this.Cursor = Cursors.SizeWE;

            // IsScrubbing is set and _prevPos reset before the direct call below. With the skip
            // count at zero, that call seeks to the pressed point at once. Three ticks, roughly 90
            // ms, are then skipped before tracking starts.
            IsScrubbing = true;
            _prevPos = Double.NaN;
            _TimerSkipCnt = 0;
            OnTimerChange(this, new EventArgs());
            _TimerSkipCnt = 3;
            _Timer.Start();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // The timer stops before IsScrubbing is cleared, so no tick after release can seek.
            _Timer.Stop();

            ReleaseMouseCapture();

            // change cursor back
            Cursor = _cursor;

            _Timer.Stop();
            IsScrubbing = false;
        }

        protected void OnTimerChange(object sender, EventArgs e)
        {
            // Ignored ticks return before any other check.
            if (_TimerSkipCnt > 0)
            {
                --_TimerSkipCnt;
                return;
            }
            if (!IsScrubbing)
            {
                return;
            }
            if (SeekCommand == null)
            {
                return;
            }
            // Mouse capture lets X fall below zero or past the width while dragging; the clamps
            // below absorb that.
            Point relPos = Mouse.GetPosition(this);

            // For example, with VisibleStartTime 2, VisibleTimespan 10, width 500 and X 250, the
            // result is 2 + 250 * 10 / 500 = 7.
            double doseekTime = VisibleStartTime + (relPos.X * VisibleTimespan / this.ActualWidth);
            if (doseekTime < StartPos)
            {
                doseekTime = StartPos;
            }
            if (doseekTime > EndPos)
            {
                doseekTime = EndPos;
            }
            // A pointer that has not moved yields the same time, so the repeated seek is dropped.
            if (doseekTime == _prevPos)
            {
                return;
            }
            _prevPos = doseekTime;

            // A RoutedCommand is given this control as its target, so routing starts here. Any
            // other ICommand gets only the time string.
            if (SeekCommand is RoutedCommand)
            {
                (SeekCommand as RoutedCommand).Execute(
                    doseekTime.ToString(),
                    this);
            }
            else
            {
                SeekCommand.Execute(
                    doseekTime.ToString());
            }
        }
    }

    /// <summary>
    /// The empty overrides never call the base ScrollViewer handlers, so key presses do not scroll
    /// this viewer.
    /// </summary>
    public class TitleTimelineScrollViewer : ScrollViewer
    {
        protected override void OnKeyDown(KeyEventArgs e)
        {
        }
        protected override void OnKeyUp(KeyEventArgs e)
        {
        }
    }

}
