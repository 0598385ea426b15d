using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for BasicNavigatorRangeControl.xaml
    /// </summary>
    public partial class BasicNavigatorRangeControl : BasicSelectionControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The auto-scroll timer ticks every 20 ms while the box is dragged against a navigator
        /// edge.
        /// </summary>
        private const int SCROLLTIMERINTERVALLMS = 20;
        /// <summary>
        /// Dragging this many pixels past the grab point scrolls a whole visible timespan per 120
        /// ticks, about 2.4 seconds.
        /// </summary>
        private const double AUTOSCROLLPIXEL = 150.0;

        private DispatcherTimer _autoScrollTimer = null;
        private bool _autoScrollTimerStop = false;

        Cursor _cursorAutoPan = null;
        Cursor _cursorPan = null;

        ZoomCalculator _zoomCalculator = null;

        public BasicNavigatorRangeControl() :
            base()
        {
		
            InitializeComponent();
            ClipToBounds = true;

            // find and store cursors
            Cursor cursorZoom = (Application.Current.FindResource("Skin02_TimelineNavigatorBoxZoom") as CursorHelper).Cursor;
            _cursorPan = (Application.Current.FindResource("Skin02_TimelineNavigatorBoxMove") as CursorHelper).Cursor;
            _cursorAutoPan = (Application.Current.FindResource("Skin02_TimelineNavigatorBoxAutoMove") as CursorHelper).Cursor;

            // set the cursors right, start with pan
            leftHandle.Cursor = cursorZoom;
            rightHandle.Cursor = cursorZoom;
            SetPanCursor(_cursorPan);

            Loaded += OnLoaded;

            _autoScrollTimer = new DispatcherTimer();
            _autoScrollTimer.Interval = TimeSpan.FromMilliseconds(SCROLLTIMERINTERVALLMS);
            _autoScrollTimer.Tick += OnAutoScrollTimerElapsed;

            _zoomCalculator = new ZoomCalculator(double.NegativeInfinity, double.PositiveInfinity, 0.0);
        }

        private void SetPanCursor(Cursor cursor)
        {
            moveBorder.Cursor = cursor;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Update();
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            Update();
        }

        protected override void OnStartTimeChanged()
        {
            Update();
        }

        protected override void OnTimeSpanChanged()
        {
            Update();
        }

        protected override void OnNavigatorStartTimeChanged()
        {
            Update();
        }

        protected override void OnNavigatorTimespanChanged()
        {
            Update();
        }

        private void Update()
        {
            // Both edges reached means the box covers the whole navigator range, so any drag
            // pushes against an edge and the auto-pan cursor is shown.
            AutoPanCursorOn = IsAtLeftEdge && IsAtRightEdge;

            // The margin is computed on read, so each change of size or time only has to announce
            // it.
            OnPropertyChanged("RangeMargin");
        }

        private bool _autoPanCursorOn = false;

        private bool AutoPanCursorOn
        {
            get
            {
                return _autoPanCursorOn;
            }
            set
            {
                if (_autoPanCursorOn == value)
                {
                    return;
                }
                _autoPanCursorOn = value;
                if (_autoPanCursorOn)
                {
                    // switch on
                    SetPanCursor(_cursorAutoPan);
                }
                else
                {
                    // switch off
                    SetPanCursor(_cursorPan);
                }
            }
        }

        public override double GetXFromTime(double time)
        {
            double ret = 0;

            if (SequenceModel != null)
            {
                // Maps navigator time linearly onto the control width; for a 100 s navigator span
                // on 500 px, time 30 s past the navigator start lies at x = 150.
                ret = (time - NavigatorStartTime) / (double)NavigatorTimespan * ActualWidth;
            }

            return ret;
        }

        public double GetDiffTimeFromX(double x)
        {
            double ret = 0;
            // With zero width or no model, the offset is 0 rather than a division by zero.
            if (ActualWidth > 0 && SequenceModel != null)
            {
                ret = x * (double)NavigatorTimespan / ActualWidth;
            }
            return ret;
        }

        public override double GetTimeFromX(double x)
        {
            double ret = 0;

            if (ActualWidth > 0 && SequenceModel != null)
            {
                ret = x * (double)NavigatorTimespan / ActualWidth + NavigatorStartTime;
            }

            return ret;
        }

        public Thickness RangeMargin
        {
            get
            {
                double left = GetXFromTime(VisibleStartTime);

                double right = ActualWidth;
                if (SequenceModel != null)
                {
                    right = ActualWidth - GetXFromTime(VisibleEndTime);
                }

                // When the box would be narrower than the grid's minimum width, the right margin
                // shrinks first and then the left, so the box keeps its minimum width even at the
                // right end.
                if (ActualWidth - left - right < rangeGrid.MinWidth)
                {
                    right = Math.Max(0, (ActualWidth - left - rangeGrid.MinWidth));
                    left = Math.Max(0, (ActualWidth - right - rangeGrid.MinWidth));
                }

                return new Thickness(left, 0, right, 0);
            }
        }

        /// <summary>
        /// Called when the mouse has been pressed while targeting the navigator range box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Range_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A single click starts a scroll drag; a double click arrives with ClickCount 2 after
            // the first press has already started one.
            if (e.ClickCount == 1)
            {
                // start left down, capture mouse on this element
                SequenceModel.ScrollState = ViewChangeStates.ScrollStart;
                _mouseMode = MouseMode.rangeScrolling;
                Cursor = (e.OriginalSource as FrameworkElement).Cursor;
                // Drag offsets are measured from this point against the visible start time stored
                // below, not accumulated per move.
                _mouseHitX = e.GetPosition(this).X;
                TimelineModel model = (TimelineModel)SequenceModel;
                _mouseStartTime = model.VisibleStartTime;
                _mouseTimeSpan = model.VisibleTimespan;
                _zoomDiffX = 0;
                _lastdiffX = 0;
                (e.OriginalSource as FrameworkElement).CaptureMouse();
            }
            if (e.ClickCount > 1)
            {
                // reset zoom to show the entire movie
                (DataContext as INavigatorModel).ZoomEntireMovie(true);
                ITimelineModel sm = SequenceModel as ITimelineModel;
                // The visible range is set to the navigator range so the box then spans the whole
                // strip.
                sm.VisibleStartTime = NavigatorStartTime;
                sm.VisibleTimespan = NavigatorTimespan;
            }
        }

        private MouseMode _mouseMode = MouseMode.none;
        double _mouseHitX = 0.0;
        double _mouseStartTime = 0.0;
        /// <summary>
        /// the range timespan will not go below this value
        /// this way we avoid zooming inside the navigator range box itself
        /// this value is constant, so we set it once at mouse down
        /// </summary>
        double _mouseTimeSpan = 0;
        /// <summary>
        /// Not read by this control.
        /// </summary>
        const double MINTIMESPANPIXEL = 3.0;
        private double _lastdiffX = 0;
        private double _zoomDiffX = 0;

        /// <summary>
        /// True if autoscroll is active.
        /// </summary>
        bool _lastAutoScrollMode = false;
        /// <summary>
        /// Called when the mouse has been moved while targeting the navigator range box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Range_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                // wir dürfen gar nicht gescrollt haben, aber clickmäßig dran sein
                _mouseMode = MouseMode.none;
                SequenceModel.ScrollState = ViewChangeStates.None;
            }
            else
            {
                Point p = e.GetPosition(this);

                double diffX = p.X - _mouseHitX;
                double diffTime = GetDiffTimeFromX(diffX);

                ResDebug.wPrintf(RD.User, RD.Controls, "BasicNavigatorRangeControl::Range_MouseMove\n");

                // check if we're scrolling over an edge (with further movement towards that edge)
                ITimelineModel model = SequenceModel as ITimelineModel;
                // Auto-scroll only kicks in while the box touches an edge and the mouse keeps
                // moving further towards it; moving back hands control to normal scrolling.
                if ((IsAtRightEdge && diffX > 0 && diffX > _lastdiffX) ||
                    (IsAtLeftEdge && diffX < 0 && diffX < _lastdiffX))
                {
                    // we're scrolling over an edge: control speed of scroll autoscroll
                    AutoScroll = ((diffX / AUTOSCROLLPIXEL)    // to "pixel scroll" distance by autoscroll
                        * model.VisibleTimespan    // to time distance by autoscroll
                        / 120);                     // to time by 8/tick (=20ms) scroll time
                }
                else
                {
                    // we're not scrolling over an edge: normal scroll
                    if (_lastAutoScrollMode)
                    {
                        // we come from autoscroll here
                        // correct our starting values to last point
                        _mouseStartTime = VisibleStartTime;
                        // After auto-scroll the model start has moved, so the drag is rebased on
                        // the current position; otherwise the box would jump back to where
                        // auto-scroll began.
                        _mouseHitX = e.GetPosition(this).X;
                        diffX = p.X - _mouseHitX;
                        diffTime = GetDiffTimeFromX(diffX);
                    }

                    // The start is clamped so the range captured at mouse down never runs past the
                    // timeline end.
                    model.VisibleStartTime = Math.Min(_mouseStartTime + diffTime, SequenceModel.TimelineEnd - _mouseTimeSpan);
                    AutoScroll = 0.0;
                }

                // Remembers whether this move left auto-scroll running, so the next normal move
                // knows to rebase.
                _lastAutoScrollMode = !(AutoScroll == 0.0);
                _lastdiffX = diffX;

                e.Handled = true;
                SequenceModel.ScrollState = ViewChangeStates.ScrollRangeMove;
            }
        }

        /// <summary>
        /// Called when the mouse has been released while targeting the navigator range box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Range_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _mouseMode = MouseMode.none;
            SequenceModel.ScrollState = ViewChangeStates.ScrollRangeEnd;
            (e.OriginalSource as FrameworkElement).ReleaseMouseCapture();
            AutoScroll = 0.0;
            Cursor = null;
        }

        /// <summary>
        /// Called when the mouse has been pressed while targeting one of the handles of the navigator range box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Handle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Both handles share these handlers and are told apart by their element names.
            string name = (e.OriginalSource as FrameworkElement).Name;
            switch (name)
            {
                case "leftHandle":
                    _mouseMode = MouseMode.leftZoom;
                    SequenceModel.ScrollState = ViewChangeStates.ScrollMouseHandleStart;
                    break;
                case "rightHandle":
                    _mouseMode = MouseMode.rightZoom;
                    SequenceModel.ScrollState = ViewChangeStates.ScrollMouseHandleStart;
                    break;
            }
            Cursor = (e.OriginalSource as FrameworkElement).Cursor;
            _mouseHitX = e.GetPosition(this).X;

            ITimelineModel model = (ITimelineModel)SequenceModel;
            // Handle zooms accumulate per-move deltas into _zoomDiffX, so both counters restart at
            // each press.
            _zoomDiffX = _lastdiffX = 0;

            // prepare zoom now
            bool zoomAroundScrubber = model.ScrubberTime >= model.VisibleStartTime && model.ScrubberTime <= (model.VisibleStartTime + model.VisibleTimespan);
            _zoomCalculator.SetBoundaries(
                model.TimelineStart,
                86400.0,
                1.0);

            _zoomCalculator.PrepareZoom(
                model.VisibleStartTime,
                model.VisibleTimespan,
                zoomAroundScrubber ? SequenceModel.ScrubberTime : (model.VisibleStartTime + model.VisibleTimespan / 2.0),
                false);

            (e.OriginalSource as FrameworkElement).CaptureMouse();
        }

        /// <summary>
        /// Called when the mouse has been moved while targeting one of the handles of the navigator range box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Handle_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                // wir dürfen gar nicht gescrollt haben, aber click war bei uns
                _mouseMode = MouseMode.none;
                SequenceModel.ScrollState = ViewChangeStates.None;
            }
            else
            {
                Point p = e.GetPosition(this);
                double diffX = p.X - _mouseHitX;

                ResDebug.wPrintf(RD.User, RD.Controls, "BasicNavigatorRangeControl::Handle_MouseMove\n");

                switch (_mouseMode)
                {
                    case MouseMode.leftZoom:
                        {
                            SequenceModel.ScrollState = ViewChangeStates.ScrollMouseHandleMove;
                            // Only the change since the last move is used, so it can be scaled by
                            // the aspect rate before being added to the running total.
                            double diffX2 = diffX - _lastdiffX;
                            double editSpanEnd = VisibleStartTime + VisibleTimespan;

                            // Widening to the left stops once the visible start reaches the
                            // timeline start.
                            if (diffX2 < 0 && VisibleStartTime <= SequenceModel.TimelineStart)
                            {
                                diffX2 = 0;
                            }

                            // When the right end is pinned at the navigator end, the left drag is
                            // scaled by the end aspect rate; NaN rates are skipped so the total is
                            // not poisoned.
                            if (editSpanEnd >= NavigatorStartTime + NavigatorTimespan && editSpanEnd < 86400.0
                                && !(double.IsNaN(_zoomCalculator.EndAspectRate)))
                            {
                                diffX2 *= _zoomCalculator.EndAspectRate;
                            }

                            _zoomDiffX += diffX2;

                            double startTime;
                            double timespan;
                            // The model is only updated when the calculator accepts the new start
                            // and span.
                            if (_zoomCalculator.ZoomByViewStartDiff(GetDiffTimeFromX(_zoomDiffX), out startTime, out timespan))
                            {
                                ITimelineModel model = SequenceModel as ITimelineModel;

                                model.VisibleStartTime = startTime;
                                model.VisibleTimespan = timespan;
                            }
                            _lastdiffX = diffX;
                            e.Handled = true;
                        }
                        break;
                    case MouseMode.rightZoom:
                        {
                            SequenceModel.ScrollState = ViewChangeStates.ScrollMouseHandleMove;
                            double diffX2 = diffX - _lastdiffX;
                            // Mirrors the left handle: a start pinned at the navigator start but
                            // still after the timeline start scales the drag by the start aspect
                            // rate.
                            if (VisibleStartTime <= NavigatorStartTime && VisibleStartTime > (SequenceModel as TimelineModel).TimelineStart
                                && !(double.IsNaN(_zoomCalculator.StartAspectRate)))
                            {
                                diffX2 *= _zoomCalculator.StartAspectRate;
                            }
                            _zoomDiffX += diffX2;

                            double startTime;
                            double timespan;
                            if (_zoomCalculator.ZoomByViewEndDiff(GetDiffTimeFromX(_zoomDiffX), out startTime, out timespan))
                            {
                                ITimelineModel model = SequenceModel as ITimelineModel;

                                model.VisibleStartTime = startTime;
                                model.VisibleTimespan = timespan;
                            }
                            _lastdiffX = diffX;
                            e.Handled = true;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Called when the mouse has been released while targeting one of the handles of the navigator range box.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Handle_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _mouseMode = MouseMode.none;
            SequenceModel.ScrollState = ViewChangeStates.ScrollMouseHandleEnd;
            (e.OriginalSource as FrameworkElement).ReleaseMouseCapture();
            AutoScroll = 0.0;
            Cursor = null;
        }

        /// <summary>
        /// The mouse mode while dragging the range box.
        /// </summary>
        private enum MouseMode
        {
            /// <summary>
            /// No mouse button is pressed or the mouse is not positioned over the range control.
            /// </summary>
            none,
            /// <summary>
            /// The mouse has been pressed over the range control and has not been released yet.
            /// </summary>
            rangeScrolling,
            /// <summary>
            /// The mouse has been pressed over the left zoom handle.
            /// </summary>
            leftZoom,
            /// <summary>
            /// The mouse has been pressed over the right zoom handle.
            /// </summary>
            rightZoom
        }

        private bool IsAtRightEdge
        {
            get
            {
                ITimelineModel model = SequenceModel as ITimelineModel;
                if (model == null)
                {
                    return false;
                }

                return (model.VisibleStartTime + model.VisibleTimespan) >= (NavigatorStartTime + NavigatorTimespan);
            }
        }

        private bool IsAtLeftEdge
        {
            get
            {
                ITimelineModel model = SequenceModel as ITimelineModel;
                if (model == null)
                {
                    return false;
                }

                return model.VisibleStartTime <= NavigatorStartTime;
            }
        }

        private void StartAutoScrollTimer()
        {
            if (_autoScrollTimer.IsEnabled)
            {
                return;
            }

            _autoScrollTimer.Start();
        }

        private void OnAutoScrollTimerElapsed(object sender, EventArgs e)
        {
            DoAutoScroll();
        }

        private void DoAutoScroll()
        {
            // A stop request is honoured on the next tick rather than in OnAutoScrollChanged,
            // which only sets the flag.
            if (_autoScrollTimerStop)
            {
                _autoScrollTimerStop = false;
                _autoScrollTimer.Stop();
                return;
            }

            if (SequenceModel != null)
            {
                double lastStart = (SequenceModel as TimelineModel).VisibleStartTime;
                (SequenceModel as TimelineModel).VisibleStartTime = (SequenceModel as TimelineModel).VisibleStartTime + AutoScroll;
                // avoid mouse captureescape when reaching the end
                if (lastStart == (SequenceModel as TimelineModel).VisibleStartTime)
                {
                    AutoScroll = 0.0;
                    return;
                }
            }

            // Restarting the running timer keeps it running for the next tick.
            _autoScrollTimer.Start();
        }

        protected override void OnAutoScrollChanged()
        {
            // A zero speed only requests a stop; any other value starts the timer if it is not
            // running.
            if (AutoScroll == 0.0)
            {
                _autoScrollTimerStop = true;
                return;
            }

            StartAutoScrollTimer();
        }
    }
}
