/*
 * Keeps a navigator window, a start and a span, over a timeline model, and runs in one of two
 * modes. In editor mode, the scroll and zoom commands clamp a target window, and a 50 ms
 * dispatcher timer moves the shown window toward that target. In the other mode, the window
 * follows the timeline's visible area. Timeline property changes re-range the window, and each
 * window value is written back to the timeline model. UpdateConstraints is the shared clamping
 * step, and UpdateEnables tells bound controls to re-query the six commands. Most command checks
 * dereference the timeline model without a null check, so TimelineModel has to be set before they
 * run.
 */
using System;
using System.Windows.Threading;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class NavigatorModel : Model, INavigatorModel, IContextNavigationModel
    {
        #region -------Private Fields-------

        /// <summary>
        /// Smallest navigator span allowed in editor mode: UpdateConstraints raises shorter spans
        /// to this value, and zoom-in is disabled once the span is at or below it.
        /// </summary>
        private const double MAXEDITORZOOM = 1.0;

        /// <summary>
        /// The window starts at 0 with a span of 120 until a timeline model is assigned.
        /// </summary>
        private double _navigatorStartTime = 0;
        private double _navigatorTimespan = 120;
        private bool _isEditorMode = true;

        private ITimelineModel _timelineModel;

        private ModelCommand _navigatorScrollLeftCommand;
        private ModelCommand _navigatorScrollRightCommand;
        private ModelCommand _navigatorZoomInCommand;
        private ModelCommand _navigatorZoomOutCommand;
        private ModelCommand _navigatorZoomTimespanCommand;
        private ModelCommand _navigatorZoomEntireMovieCommand;

        /// <summary>
        /// Target window the animation timer moves toward; every path that sets it clamps it first.
        /// </summary>
        private double _gotoNavigatorStartTime = 0;
        private double _gotoNavigatorTimespan = 120;

        /// <summary>
        /// Created lazily by StartTimer on the timeline's UI dispatcher, so it exists only after
        /// the first animated scroll or zoom.
        /// </summary>
        private DispatcherTimer _gotoTimer;
        private ZoomCalculator _zoomCalculator;

        // To avoid round error, the numbers to display in TC panel should follow to the settings and not extracted from View
        private double _unrangedNavigatorStartTime = 0;
        /// <summary>
        /// Current animation position: it is seeded from the navigator values when an animation
        /// starts and is halved toward the target on each tick.
        /// </summary>
        private double _unrangedNavigatorTimeSpan = 0;
        #endregion -------Private Fields-------

        #region -------Constructor-------
        /// <summary>
        /// Constructor
        /// </summary>
        public NavigatorModel()
        {
            //constructor initialization
            _navigatorScrollLeftCommand = new ModelCommand(ExecuteNavigatorScrollLeft, CanExecuteNavigatorScrollLeft);
            _navigatorScrollRightCommand = new ModelCommand(ExecuteNavigatorScrollRight, CanExecuteNavigatorScrollRight);
            _navigatorZoomInCommand = new ModelCommand(ExecuteNavigatorZoomIn, CanExecuteNavigatorZoomIn);
            _navigatorZoomOutCommand = new ModelCommand(ExecuteNavigatorZoomOut, CanExecuteNavigatorZoomOut);
            _navigatorZoomTimespanCommand = new ModelCommand(ExecuteNavigatorZoomTimespan, CanExecuteNavigatorZoomTimespan);
            _navigatorZoomEntireMovieCommand = new ModelCommand(ExecuteNavigatorZoomEntireMovie, CanExecuteNavigatorZoomEntireMovie);

            _zoomCalculator = new ZoomCalculator(double.NegativeInfinity, double.PositiveInfinity, 0);
            // Exposed as delegates with private setters so that callers can invoke the wheel
            // handling but cannot replace it.
            ZoomByWheelCallback = DoZoomByWheel;
            ScrubByWheelCallback = DoScrubByWheel;
        }
        #endregion -------Constructor-------

        #region -------Public Fields-------
        public string Description
        {
            get { return "Navigator Model"; }
        }

        /// <summary>
        /// Switching mode recomputes nothing; it only changes which branch later calls take.
        /// </summary>
        public bool IsEditorMode
        {
            get
            {
                return _isEditorMode;
            }
            set
            {
                _isEditorMode = value;
            }
        }

        public ITimelineModel TimelineModel
        {
            get
            {
                return _timelineModel;
            }

            set
            {
                // Unsubscribes from the old model first so that its changes stop re-ranging this
                // navigator.
                if (_timelineModel != null)
                {
                    _timelineModel.PropertyChanged -= OnTimelineModelPropertyChanged;
                }
                _timelineModel = value;
                if (_timelineModel != null)
                {
                    _timelineModel.PropertyChanged += OnTimelineModelPropertyChanged;
                    // Resets the window and the target to the whole timeline through the fields.
                    // This raises no change notification and writes nothing back to the new model.
                    // Assigning null leaves the old values in place.
                    _navigatorTimespan = _timelineModel.TimelineLength;
                    _gotoNavigatorTimespan = _navigatorTimespan;
                    _navigatorStartTime = _timelineModel.TimelineStart;
                    _gotoNavigatorStartTime = _navigatorStartTime;
                }
                OnPropertyChanged("TimelineModel");
            }
        }
        #endregion -------Public Fields-------

        #region -------Zooming Animation-------
        /// <summary>
        /// Does nothing if no animation has ever been started.
        /// </summary>
        private void StopTimer()
        {
            if (_gotoTimer != null)
            {
                _gotoTimer.Stop();
            }
        }

        private void StartTimer()
        {
            if (_gotoTimer == null)
            {
                // Needs a non-null timeline model the first time, because the timer is bound to
                // that model's UI dispatcher.
                _gotoTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(50.0),
                    DispatcherPriority.Normal, GotoTimerTick, _timelineModel.UIDispatcher);
            }
            // A new target given in mid-animation continues from the current intermediate position
            // instead of jumping back to the last settled window.
            if (!IsAnimatingZooming())
            {
                _unrangedNavigatorStartTime = _navigatorStartTime;
                _unrangedNavigatorTimeSpan = _navigatorTimespan;
            }
            _gotoTimer.Start();
        }

        private bool IsAnimatingZooming()
        {
            return _gotoTimer != null && _gotoTimer.IsEnabled;
        }

        /// <summary>
        /// Runs the constraints on copies of the arguments and reports whether the span survived
        /// unchanged; a moved start does not count. For example, in editor mode a span of 0.5 is
        /// raised to 1.0, so the result is false. The zoom-in notification and the goto-span side
        /// effect of UpdateConstraints still happen.
        /// </summary>
        private bool CanZoomNavigator(double navigatorStart, double navigatorTimespan)
        {
            double timespan = navigatorTimespan;
            UpdateConstraints(ref navigatorStart, ref navigatorTimespan);
            return DoubleUtil.AreClose(timespan, navigatorTimespan);
        }

        /// <summary>
        /// Clamps the requested window into the goto target and then animates toward it.
        /// </summary>
        private void GotoTimer(double start, double span)
        {
            _gotoNavigatorStartTime = start;
            _gotoNavigatorTimespan = span;
            UpdateConstraints(ref _gotoNavigatorStartTime, ref _gotoNavigatorTimespan);
            StartTimer();
        }
        #endregion -------Zooming Animation-------

        #region -------UI-------

        #region -------Zoom Timespan-------
        public ICommand NavigatorZoomTimespanCommand
        {
            get { return _navigatorZoomTimespanCommand; }
        }

        /// <summary>
        /// Only a string parameter that parses as a double zooms; any other parameter is ignored.
        /// </summary>
        private void ExecuteNavigatorZoomTimespan(object parameter)
        {
            if (double.TryParse(parameter as String, out double timeSpan))
            {
                ZoomNavigator(timeSpan);
            }
        }

        /// <summary>
        /// Disables the command when the parameter does not parse or when the span would be
        /// clamped.
        /// </summary>
        private bool CanExecuteNavigatorZoomTimespan(object parameter)
        {
            return double.TryParse(parameter as String, out double timeSpan) && ZoomNavigatorCore(timeSpan, true);
        }

        public void ZoomNavigator(double span)
        {
            ZoomNavigatorCore(span, false);
        }

        private bool ZoomNavigatorCore(double span, bool testOnly)
        {
            // Centres the new span on the centre of the visible area. For a visible area of 10 to
            // 30 and a span of 40: (20 - 40 + 20) / 2 = 0, so the window is 0 to 40 around the
            // centre at 20.
            double start = (2 * _timelineModel.VisibleStartTime - span + _timelineModel.VisibleTimespan) / 2.0;

            // When a clip is highlighted, horizontal zooming should center on highlighted clip
            if (_isEditorMode
                && SequenceHelper.GetSelectedClipRec(TimelineModel.Sequence, out double start1, out double span1))
            {
                // The same centring on the clip rectangle: a clip at 50 with length 10 and a span
                // of 30 gives (100 - 30 + 10) / 2 = 40, so the window is 40 to 70 around 55.
                start = (2 * start1 - span + span1) / 2.0;
            }

            if (!CanZoomNavigator(start, span))
            {
                return false;
            }

            // Lets the can-execute check share the same computation without starting the
            // animation.
            if (!testOnly)
            {
                GotoTimer(start, span);
            }
            return true;
        }
        #endregion -------Zoom Timespan-------

        #region -------Zoom Entire movie-------
        public ICommand NavigatorZoomEntireMovieCommand
        {
            get { return _navigatorZoomEntireMovieCommand; }
        }

        private void ExecuteNavigatorZoomEntireMovie(object parameter)
        {
            // A missing or unparsable parameter parses as false, so true is passed on; a parameter
            // of "true" passes false.
            bool.TryParse(parameter as string, out bool withoutAnimation);
            ZoomEntireMovie(!withoutAnimation);
        }

        private bool CanExecuteNavigatorZoomEntireMovie(object parameter)
        {
            bool.TryParse(parameter as string, out bool withoutAnimation);
            return ZoomEntireMovieCore(!withoutAnimation, true);
        }

        public void ZoomEntireMovie(bool withoutAnimation)
        {
            ZoomEntireMovieCore(withoutAnimation, false);
        }

        /// <summary>
        /// Returns false with no timeline model, which also disables the command. The window runs
        /// from TimelineStart with SequenceEnd as its span.
        /// </summary>
        private bool ZoomEntireMovieCore(bool withoutAnimation, bool testOnly)
        {
            if (TimelineModel == null)
            {
                return false;
            }

            var movieStart = TimelineModel.TimelineStart;
            var span = TimelineModel.SequenceEnd;

            if (!CanZoomNavigator(movieStart, span))
            {
                return false;
            }

            if (testOnly)
            {
                return true;
            }
            else if (withoutAnimation)
            {
                // Clamps and then assigns through the properties, so the change notifications and
                // the write-back outside editor mode happen at once, with no animation.
                _gotoNavigatorStartTime = TimelineModel.TimelineStart;
                _gotoNavigatorTimespan = TimelineModel.SequenceEnd;
                UpdateConstraints(ref _gotoNavigatorStartTime, ref _gotoNavigatorTimespan);
                NavigatorStartTime = _gotoNavigatorStartTime;
                NavigatorTimespan = _gotoNavigatorTimespan;
            }
            else
            {
                GotoTimer(TimelineModel.TimelineStart, TimelineModel.SequenceEnd);
            }

            return true;
        }
        #endregion -------Zoom Entire movie-------

        #region -------Scroll Navigator-------
        /// <summary>
        /// In editor mode the span is kept and the start is animated. Otherwise the timeline's
        /// visible start moves directly, and the navigator follows through the timeline's
        /// property-change handler.
        /// </summary>
        public void ScrollNavigator(double start)
        {
            _gotoNavigatorStartTime = start;
            _gotoNavigatorTimespan = NavigatorTimespan;
            if (IsEditorMode)
            {
                UpdateConstraints(ref _gotoNavigatorStartTime, ref _gotoNavigatorTimespan);
                StartTimer();
            }
            else
            {
                _gotoNavigatorStartTime = start;
                TimelineModel.VisibleStartTime = _gotoNavigatorStartTime;
            }
        }

        private void ScrollGlass(bool up)
        {
            // Moves the visible area by one hundredth of its span: with a visible span of 200,
            // each call shifts it by 2, later when up is true and earlier otherwise.
            TimelineModel.VisibleStartTime = TimelineModel.VisibleStartTime + (up ? 1 : -1) * TimelineModel.VisibleTimespan / 100;
        }
        #endregion -------Scroll Navigator-------

        public Action<int> ZoomByWheelCallback
        {
            get;
            private set;
        }

        public Action<int, bool> ScrubByWheelCallback
        {
            get;
            private set;
        }

        /// <summary>
        /// Does nothing in editor mode. A negative wheel delta passes 1.3 to Zoom and any other
        /// delta, zero included, passes 1/1.3.
        /// </summary>
        private void DoZoomByWheel(int diff)
        {
            if (!IsEditorMode)
            {
                double scale = diff < 0 ? 1.3 : 1 / 1.3;
                // If scrubbertime is not in visible area, then zoom in/out on center of visible area, otherwise center on scrubbertime
                MTime scrubberTime = (MTime)TimelineModel.ScrubberTime;
                if (scrubberTime < (MTime)TimelineModel.VisibleStartTime || scrubberTime > (MTime)(TimelineModel.VisibleStartTime + TimelineModel.VisibleTimespan))
                {
                    scrubberTime = (MTime)(TimelineModel.VisibleStartTime + TimelineModel.VisibleTimespan / 2);
                }
                TimelineModel.Zoom(scale, scrubberTime, false);
            }
        }

        /// <summary>
        /// A positive delta runs the scroll-left command; zero or a negative delta runs
        /// scroll-right.
        /// </summary>
        private void DoScrubByWheel(int diff, bool bForceFrameScrub)
        {
            if (diff > 0)
            {
                _navigatorScrollLeftCommand.Execute(null);
            }
            else
            {
                _navigatorScrollRightCommand.Execute(null);
            }
        }


        /// <summary>
        /// Each tick moves the position halfway to the target. From 0 toward 100 it goes 50, 75,
        /// 87.5 and so on, so the gap of 100/2^k falls below 0.1 after 10 ticks, about 0.5 s. The
        /// window then snaps exactly onto the target and the timer stops.
        /// </summary>
        private void GotoTimerTick(object sender, EventArgs e)
        {
            // Keeps the target from starting before the timeline start, even if the timeline
            // changed after the target was clamped.
            if (_gotoNavigatorStartTime < TimelineModel.TimelineStart)
            {
                _gotoNavigatorStartTime = TimelineModel.TimelineStart;
            }
            _unrangedNavigatorStartTime += (_gotoNavigatorStartTime - _unrangedNavigatorStartTime) / 2;
            _unrangedNavigatorTimeSpan += (_gotoNavigatorTimespan - _unrangedNavigatorTimeSpan) / 2;
            // Assigning through the properties raises a notification on each tick and, outside
            // editor mode, writes each step to the timeline model.
            NavigatorStartTime = _unrangedNavigatorStartTime;
            NavigatorTimespan = _unrangedNavigatorTimeSpan;
            if (Math.Abs(_unrangedNavigatorStartTime - _gotoNavigatorStartTime) < 0.1 &&
                Math.Abs(_unrangedNavigatorTimeSpan - _gotoNavigatorTimespan) < 0.1)
            {
                NavigatorStartTime = _gotoNavigatorStartTime;
                NavigatorTimespan = _gotoNavigatorTimespan;
                StopTimer();
            }
        }

        #region -------Update -------
        /// <summary>
        /// Outside editor mode, changes to the visible area or the timeline length re-range the
        /// navigator. They are skipped while an animation runs, because re-ranging would stop the
        /// timer. "IsNavigatorModelChange" is raised again under the same name for this model's
        /// listeners.
        /// </summary>
        protected virtual void OnTimelineModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "VisibleStartTime":
                case "VisibleTimespan":
                case "TimelineLength":
                    if (!_isEditorMode && !IsAnimatingZooming())
                    {
                        RangeNavigatorToVisibleArea();
                    }
                    break;
                case "IsNavigatorModelChange":
                    OnPropertyChanged(e.PropertyName);
                    break;
                default:
                    break;
            }
        }
        #endregion -------Update -------

        #endregion -------UI-------


        #region -------Logic-------
        /// <summary>
        /// Does nothing without a timeline model, which leaves the window unconstrained.
        /// </summary>
        private void UpdateConstraints(ref double start, ref double span)
        {
            if (_timelineModel == null)
            {
                return;
            }
            if (_isEditorMode)
            {
                // When called from GotoTimer or ScrollNavigator, span and _gotoNavigatorTimespan
                // are the same variable, so the next assignment wins. The target then keeps the
                // current span instead of 1.0.
                if (span <= MAXEDITORZOOM)
                {
                    span = MAXEDITORZOOM;
                    _gotoNavigatorTimespan = NavigatorTimespan;
                }
                _navigatorZoomInCommand.OnCanExecuteChanged();
            }
            else
            {
                // Outside editor mode, the window must contain the visible area. For visible 50 to
                // 70 and a request of start 60, span 10: the span is raised to 20, the end check
                // passes since 70 is not above 80, and the start moves to 50, giving 50 to 70.
                if (_timelineModel.VisibleTimespan > span)
                {
                    span = _timelineModel.VisibleTimespan;
                }
                if (_timelineModel.VisibleStartTime + _timelineModel.VisibleTimespan > start + span)
                {
                    start = _timelineModel.VisibleStartTime + _timelineModel.VisibleTimespan - span;
                }
                if (_timelineModel.VisibleStartTime < start)
                {
                    start = _timelineModel.VisibleStartTime;
                }
            }
        }

        /// <summary>
        /// Raises CanExecuteChanged on all six commands so that bound controls re-query their
        /// enabled state after the window moves.
        /// </summary>
        private void UpdateEnables()
        {
            _navigatorScrollLeftCommand.OnCanExecuteChanged();
            _navigatorScrollRightCommand.OnCanExecuteChanged();
            _navigatorZoomInCommand.OnCanExecuteChanged();
            _navigatorZoomOutCommand.OnCanExecuteChanged();
            _navigatorZoomTimespanCommand.OnCanExecuteChanged();
            _navigatorZoomEntireMovieCommand.OnCanExecuteChanged();
        }

        private void RangeNavigatorToVisibleArea()
        {
            if (_timelineModel == null)
            {
                return;
            }

            // Stops any animation so that the timer does not overwrite the window being set here.
            StopTimer();
            // A window that runs past the timeline end is first reset to the whole timeline, and
            // is then fitted around the visible area as in UpdateConstraints.
            if (NavigatorStartTime + NavigatorTimespan > _timelineModel.TimelineEnd)
            {
                NavigatorStartTime = _timelineModel.TimelineStart;
                NavigatorTimespan = _timelineModel.TimelineLength;
            }
            if (_timelineModel.VisibleTimespan > NavigatorTimespan)
            {
                NavigatorTimespan = _timelineModel.VisibleTimespan;
            }
            // These steps assign through the properties, so each step notifies and writes back to
            // the timeline model.
            if (_timelineModel.VisibleStartTime + _timelineModel.VisibleTimespan > NavigatorStartTime + NavigatorTimespan)
            {
                NavigatorStartTime = _timelineModel.VisibleStartTime + _timelineModel.VisibleTimespan - NavigatorTimespan;
            }
            if (_timelineModel.VisibleStartTime < NavigatorStartTime)
            {
                NavigatorStartTime = _timelineModel.VisibleStartTime;
            }
            UpdateEnables();
        }

        public double NavigatorStartTime
        {
            get { return _navigatorStartTime; }
            set
            {
                // Acts only on an exact change, so assigning the same value raises nothing.
                if (_navigatorStartTime != value)
                {
                    _navigatorStartTime = value;
                    if (!_isEditorMode)
                    {
                        // Outside editor mode the timeline model is the target of the write-back,
                        // so it must be set.
                        _timelineModel.NavigatorStartTime = _navigatorStartTime;
                    }
                    OnPropertyChanged("NavigatorStartTime");
                    UpdateEnables();
                }
            }
        }

        public double NavigatorTimespan
        {
            get { return _navigatorTimespan; }
            set
            {
                if (_navigatorTimespan != value)
                {
                    _navigatorTimespan = value;
                    NavigatorStartTime = NavigatorStartTime;
                    if (!_isEditorMode)
                    {
                        _timelineModel.NavigatorTimespan = _navigatorTimespan;
                    }

                    OnPropertyChanged("NavigatorTimespan");
                    UpdateEnables();
                }
            }
        }

        public ICommand NavigatorScrollLeftCommand
        {
            get { return _navigatorScrollLeftCommand; }
        }
        private void ExecuteNavigatorScrollLeft(object parameter)
        {
            if (IsEditorMode)
            {
                // Moves the window one twentieth of its span earlier; with a span of 120, that is
                // 6 units.
                ScrollNavigator(NavigatorStartTime - NavigatorTimespan / 20);
            }
            else
            {
                ScrollGlass(false);
            }
        }
        private bool CanExecuteNavigatorScrollLeft(object parameter)
        {
            if (IsEditorMode)
            {
                // Enabled while the window, or outside editor mode the visible area, starts after
                // the timeline start.
                return NavigatorStartTime > _timelineModel.TimelineStart;
            }
            else
            {
                return _timelineModel.VisibleStartTime > _timelineModel.TimelineStart;
            }
        }

        public ICommand NavigatorScrollRightCommand
        {
            get { return _navigatorScrollRightCommand; }
        }
        private void ExecuteNavigatorScrollRight(object parameter)
        {
            if (IsEditorMode)
            {
                ScrollNavigator(NavigatorStartTime + NavigatorTimespan / 20);
            }
            else
            {
                ScrollGlass(true);
            }
        }
        private bool CanExecuteNavigatorScrollRight(object parameter)
        {
            if (IsEditorMode)
            {
                // Enabled while the window, or outside editor mode the visible area, ends before
                // the timeline end.
                return NavigatorStartTime + NavigatorTimespan < _timelineModel.TimelineEnd;
            }
            else
            {
                return _timelineModel.VisibleStartTime + _timelineModel.VisibleTimespan < _timelineModel.TimelineEnd;
            }
        }

        public ICommand NavigatorZoomInCommand
        {
            get { return _navigatorZoomInCommand; }
        }
        private void ExecuteNavigatorZoomIn(object parameter)
        {
            // Halves the span and goes through ZoomNavigator, so it gets the same centring and
            // clamping.
            ZoomNavigator(NavigatorTimespan * 0.5);
        }
        private bool CanExecuteNavigatorZoomIn(object parameter)
        {
            // Enabled only while the window is wider than the visible area and, in editor mode,
            // wider than 1.0.
            bool enabled = NavigatorTimespan > _timelineModel.VisibleTimespan;
            if (IsEditorMode)
            {
                enabled &= NavigatorTimespan > MAXEDITORZOOM;
            }
            return enabled;
        }

        public ICommand NavigatorZoomOutCommand
        {
            get { return _navigatorZoomOutCommand; }
        }
        private void ExecuteNavigatorZoomOut(object parameter)
        {
            // Doubles the span through the same path as zoom-in.
            ZoomNavigator(NavigatorTimespan * 2);
        }
        private bool CanExecuteNavigatorZoomOut(object parameter)
        {
            if (IsEditorMode)
            {
                return NavigatorTimespan < _timelineModel.TimelineLength;
            }
            else
            {
                // Outside editor mode the limit is a fixed end of 24 * 60 * 60 = 86400 rather than
                // the timeline length.
                return NavigatorStartTime + NavigatorTimespan < 24 * 60 * 60;
            }
        }

        public override bool Shutdown()
        {
            // Stops the timer before detaching the timeline, because a pending tick would
            // dereference TimelineModel; the property setter also unsubscribes from the timeline.
            StopTimer();
            TimelineModel = null;

            return base.Shutdown();
        }

        #endregion -------Logic-------

        #region -------IContextNavigationModel-------

        /// <summary>
        /// Raised by OnEditingObjectChanged with this model, the new objects to edit and an empty
        /// string.
        /// </summary>
        public event Action<IContextNavigationModel, object, string> EditingObjectChanged;

        public object CurrentActiveObject
        {
            get { return _timelineModel.ObjectsToEdit; }
        }

        public void OnEditingObjectChanged(uint trackIndex, uint clipIndex)
        {
            // Looks up the track and then the clip by index, and wraps their IDs in the order
            // clip, sequence, track.
            Braveren.TaltaNia.ITrack track = _timelineModel.Sequence.GetTrack(trackIndex);
            Braveren.TaltaNia.IBaseClip clip = track.GetClip(clipIndex);

            Braveren.TaltaNia.ID[] ids = new Braveren.TaltaNia.ID[] { clip.ObjectId, _timelineModel.Sequence.ObjectId, track.ObjectId };
            // Stored before the event is raised so that handlers reading CurrentActiveObject
            // already see the new objects.
            _timelineModel.ObjectsToEdit = new ObjectsInDocument(_timelineModel.Document, ids);

            if (EditingObjectChanged != null)
            {
                EditingObjectChanged(this, _timelineModel.ObjectsToEdit, "");
            }

            // The document and the view are refreshed only after the handlers have run.
            _timelineModel.Document.Refresh();
            _timelineModel.RefreshView();
        }

        #endregion -------IContextNavigationModel-------
    }
}
