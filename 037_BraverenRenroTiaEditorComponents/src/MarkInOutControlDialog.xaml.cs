/*
 * Lets the user place a mark-in or mark-out point in one of four ways: as an absolute time, as an
 * offset from the playhead, as an offset from the opposite mark, or as a shift of the mark's own
 * current position. The caller passes the current marks, playhead, timeline end and frame rate,
 * shows the dialog, and reads GetMarkTime after it closes. Setting Mode recomputes MarkerMintime
 * and MarkerMaxtime for that mode and clamps that mode's value into them, and every value setter
 * clamps through the same bounds. Holding an add or subtract button drives a DispatcherTimer whose
 * step grows the longer the button is held.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MarkInOutControlDialog : AppFramework.WPF.BraverenWindow, INotifyPropertyChanged
    {
        #region FileFields
        /// <summary>
        /// Repeat period of the hold-to-step timer. TimerStart takes the first step at once, then
        /// the timer adds one step every 500 ms while the button stays down.
        /// </summary>
        private TimeSpan _interval = new TimeSpan(0, 0, 0, 0, 500);
        private bool _isMarkIn;
        private bool _hasMarkIn;
        private bool _hasMarkOut;
        private MTime _absoluteTime = (MTime)0;

        /// <summary>
        /// Positions supplied by the caller. Nothing in the dialog changes them, and GetMarkTime
        /// adds an offset to them to produce the result.
        /// </summary>
        private MTime _markIn;
        private MTime _markOut;
        private MTime _playhead;
        private MTime _timelineEnd;

        /// <summary>
        /// Offsets for the three relative modes, each measured from its own base. They start at 0
        /// and are clamped only when their mode is selected.
        /// </summary>
        private MTime _fromPlayheadTime = (MTime)0;
        private MTime _fromMarkInOrOutTime = (MTime)0;
        private MTime _adjustMarkInOrOutTime = (MTime)0;

        /// <summary>
        /// Bounds for the value of the current mode, rewritten by SetMakerMaxandMinTime whenever
        /// Mode changes.
        /// </summary>
        private MTime _markerMaxtime;
        private MTime _markerMintime;

        private double _frameRate;
        private DispatcherTimer _timer;
        /// <summary>
        /// Direction and start time of the current button hold. Timer_Tick subtracts _current from
        /// DateTime.Now to choose the step size.
        /// </summary>
        private bool _isAdd;
        private DateTime _current;
        /// <summary>
        /// Starts as Absolute, the enum's first value, so the constructor's bound calculation
        /// applies to the absolute time.
        /// </summary>
        private MarkerPositionMode _mode;

        /// <summary>
        /// Edit flags behind the Is...InEdit properties. Turning one of them on switches Mode.
        /// </summary>
        private bool _isAbsoluteTimeInEdit;
        private bool _isFromPlayheadTimeInEdit;
        private bool _isFromMarkInOrOutTimeInEdit;
        private bool _isAdjustMarkInOrOutTimeInEdit;
        #endregion

        public enum MarkerPositionMode
        {
            Absolute,
            FromPlayhead,
            FromMarkInOrOut,
            AdjustMarkInOrOut,
        }
                
        #region event

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Because _mode is still Absolute here, SetMakerMaxandMinTime computes the absolute bounds
        /// and clamps absoluteTime into them. A frame rate of 0 falls back to 25, so the later
        /// divisions by FrameRate never divide by zero.
        /// </summary>
        public MarkInOutControlDialog(bool isMarkIn, bool hasMarkIn, bool hasMarkOut,
                                     MTime absoluteTime,
                                     MTime playhead, MTime markIn, MTime markOut, MTime timelineEnd,
                                     double frameRate)
        {
            InitializeComponent();
            this._isMarkIn = isMarkIn;
            this._hasMarkIn = hasMarkIn;
            this._hasMarkOut = hasMarkOut;

            this._markIn = markIn;
            this._markOut = markOut;
            this._playhead = playhead;
            this._timelineEnd = timelineEnd;

            this._absoluteTime = absoluteTime;
            SetMakerMaxandMinTime();

            this._frameRate = frameRate != 0 ? frameRate : 25;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            Owner = System.Windows.Application.Current.MainWindow;
        }

        /// <summary>
        /// The timer is created here, after Refresh. The button handlers use _timer, so they rely
        /// on the window having loaded.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Refresh();
            _timer = new DispatcherTimer();
            _timer.Interval = _interval;
            _timer.Tick += Timer_Tick;
        }

        #region TimerEvents
        /// <summary>
        /// Applies one step to the mode chosen by TimerStart, in the direction it chose. The
        /// setters clamp, so holding past a bound just stays at that bound. Absolute has no step
        /// buttons and falls into default.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            var span = DateTime.Now - _current;
            double step = GetStepByTime(span);
            switch (_mode)
            {
                case MarkerPositionMode.FromPlayhead:
                    if (_isAdd)
                        FromPlayheadTime += (MTime)step;
                    else
                        FromPlayheadTime -= (MTime)step;
                    break;

                case MarkerPositionMode.FromMarkInOrOut:
                    if (_isAdd)
                        FromMarkInOrOutTime += (MTime)step;
                    else
                        FromMarkInOrOutTime -= (MTime)step;
                    break;

                case MarkerPositionMode.AdjustMarkInOrOut:
                    if (_isAdd)
                        AdjustMarkInOrOutTime += (MTime)step;
                    else
                        AdjustMarkInOrOutTime -= (MTime)step;
                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Mode is set before the first step so the bounds match the value being changed.
        /// Timer_Tick is then called directly, so even a short click moves the value by one step.
        /// </summary>
        private void TimerStart(bool isAdd, MarkerPositionMode mode)
        {
            _current = DateTime.Now;
            Mode = mode;
            _isAdd = isAdd;

            Timer_Tick(null, null);
            _timer.Start();
        }

        /// <summary>
        /// The step speeds up with the hold: up to 2 s it is 1/FrameRate, up to 4 s it is
        /// 10/FrameRate, and after that a flat 1. At 25 fps that gives 0.04, then 0.4, then 1.
        /// </summary>
        private double GetStepByTime(TimeSpan span)
        {
            var small = new TimeSpan(0, 0, 2);
            var large = new TimeSpan(0, 0, 4);
            if (span <= small)
            {
                return 1.0 / FrameRate;
            }
            else if (span > small && span <= large)
            {
                return 10.0 / FrameRate;
            }
            else
            {
                return 1;
            }
        }
        #endregion

        /// <summary>
        /// Raises notifications for the values fixed at construction, so bindings read them once
        /// the window has loaded.
        /// </summary>
        private void Refresh()
        {
            OnPropertyChanged("IsMarkIn");
            OnPropertyChanged("Description");
            OnPropertyChanged("FromMarkInOrOutText");
            OnPropertyChanged("AdjustMarkInOrOutText");
            OnPropertyChanged("FromMarkInOrOutEnable");
            OnPropertyChanged("AdjustMarkInOrOutEnable");
            OnPropertyChanged("FrameRate");
        }

        #region PublicMethod
        /// <summary>
        /// Turns the selected mode's value back into a timeline position by adding it to that
        /// mode's base. For example, when editing mark-in with markOut 30 and FromMarkInOrOutTime
        /// -5, the result is 25. The bases are used whether or not the caller reported that mark as
        /// present.
        /// </summary>
        public MTime GetMarkTime()
        {
            switch (_mode)
            {
                case MarkerPositionMode.Absolute:
                    return AbsoluteTime;

                case MarkerPositionMode.FromPlayhead:
                    return _playhead + FromPlayheadTime;

                case MarkerPositionMode.FromMarkInOrOut:
                    if (_isMarkIn)
                        return _markOut + FromMarkInOrOutTime;
                    else
                        return _markIn + FromMarkInOrOutTime;

                case MarkerPositionMode.AdjustMarkInOrOut:
                    if (_isMarkIn)
                        return _markIn + AdjustMarkInOrOutTime;
                    else
                        return _markOut + AdjustMarkInOrOutTime;

                default:
                    return (MTime)0;
            }
        }
        #endregion

        #region PrivateMethod
        /// <summary>
        /// The bounds keep the resulting mark between 0 and the timeline end, and also on its own
        /// side of the other mark when that mark exists, expressed in the mode's own units. For
        /// example, editing mark-in with markOut 30 and playhead 20 gives FromPlayhead bounds of
        /// -20..10, which means positions 0..30.
        /// </summary>
        private void SetMakerMaxandMinTime()
        {
            switch (_mode)
            {
                case MarkerPositionMode.Absolute:
                    if (_isMarkIn)
                    {
                        if (_hasMarkOut)
                            MarkerMaxtime = _markOut;
                        else
                            MarkerMaxtime = _timelineEnd;

                        MarkerMintime = (MTime)0;
                    }
                    else
                    {
                        if (_hasMarkIn)
                            MarkerMintime = _markIn;
                        else
                            MarkerMintime = (MTime)0;

                        MarkerMaxtime = _timelineEnd;
                    }
                    // The field is clamped directly and then notified, because a value stored
                    // under the old bounds may lie outside the new ones.
                    GetLimitTime(ref _absoluteTime);
                    OnPropertyChanged("AbsoluteTime");
                    break;

                case MarkerPositionMode.FromPlayhead:
                    if (_isMarkIn)
                    {
                        if (_hasMarkOut)
                            MarkerMaxtime = _markOut - _playhead;
                        else
                            MarkerMaxtime = _timelineEnd - _playhead;

                        MarkerMintime = -_playhead;
                    }
                    else
                    {
                        if (_hasMarkIn)
                            MarkerMintime = _markIn - _playhead;
                        else
                            MarkerMintime = -_playhead;

                        MarkerMaxtime = _timelineEnd - _playhead;
                    }
                    GetLimitTime(ref _fromPlayheadTime);
                    OnPropertyChanged("FromPlayheadTime");
                    break;

                // For mark-in the offset is measured back from mark-out, so it is never positive.
                // For mark-out it is measured forward from mark-in, so it is never negative.
                case MarkerPositionMode.FromMarkInOrOut:
                    if (_isMarkIn)
                    {
                        MarkerMaxtime = (MTime)0;
                        MarkerMintime = -_markOut;
                    }
                    else
                    {
                        MarkerMintime = (MTime)0;
                        MarkerMaxtime = _timelineEnd - _markIn;
                    }
                    GetLimitTime(ref _fromMarkInOrOutTime);
                    OnPropertyChanged("FromMarkInOrOutTime");
                    break;

                // The offset moves the mark from its own position. For example, a mark-out at 30
                // with mark-in at 10 may move down by 20 to reach the mark-in, or up by
                // timelineEnd - 30.
                case MarkerPositionMode.AdjustMarkInOrOut:
                    if (_isMarkIn)
                    {
                        if (_hasMarkOut)
                            MarkerMaxtime = _markOut - _markIn;
                        else
                            MarkerMaxtime = _timelineEnd - _markIn;

                        MarkerMintime = -_markIn;
                    }
                    else
                    {
                        if (_hasMarkIn)
                            MarkerMintime = _markIn - _markOut;
                        else
                            MarkerMintime = -_markOut;

                        MarkerMaxtime = _timelineEnd - _markOut;
                    }
                    GetLimitTime(ref _adjustMarkInOrOutTime);
                    OnPropertyChanged("AdjustMarkInOrOutTime");
                    break;

                default:
                    break;
            }

        }

        /// <summary>
        /// Clamps into [MarkerMintime, MarkerMaxtime]. The minimum is applied last, so if the
        /// bounds ever cross, the value ends at the minimum.
        /// </summary>
        private void GetLimitTime(ref MTime time)
        {
            if (time > MarkerMaxtime)
                time = MarkerMaxtime;

            if (time < MarkerMintime)
                time = MarkerMintime;
        }

        #region EventHandler
        /// <summary>
        /// Setting DialogResult closes the modal dialog, and the caller then reads GetMarkTime.
        /// </summary>
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void FromPlayheadTimeAdd_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TimerStart(true, MarkerPositionMode.FromPlayhead);
        }

        /// <summary>
        /// Every MouseUp handler stops the one shared timer, whichever button started it.
        /// </summary>
        private void FromPlayheadTimeAdd_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void FromPlayheadTimeSub_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TimerStart(false, MarkerPositionMode.FromPlayhead);
        }

        private void FromPlayheadTimeSub_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void FromMarkInOrOutTimeAdd_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TimerStart(true, MarkerPositionMode.FromMarkInOrOut);
        }

        private void FromMarkInOrOutTimeAdd_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void FromMarkInOrOutTimeSub_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TimerStart(false, MarkerPositionMode.FromMarkInOrOut);
        }

        private void FromMarkInOrOutTimeSub_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void AdjustMarkInOrOutTimeAdd_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TimerStart(true, MarkerPositionMode.AdjustMarkInOrOut);
        }

        private void AdjustMarkInOrOutTimeAdd_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }

        private void AdjustMarkInOrOutTimeSub_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            TimerStart(false, MarkerPositionMode.AdjustMarkInOrOut);
        }

        private void AdjustMarkInOrOutTimeSub_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            _timer.Stop();
        }
        #endregion
        #endregion

        #region BindingProperty

        public bool IsMarkIn
        {
            get { return _isMarkIn; }
        }

        /// <summary>
        /// True when the opposite mark exists, since FromMarkInOrOut measures from that mark.
        /// </summary>
        public bool FromMarkInOrOutEnable
        {
            get 
            {
                if (_isMarkIn)
                {
                    if (_hasMarkOut)
                        return true;
                }
                else
                {
                    if (_hasMarkIn)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// True when the mark being edited already exists, since AdjustMarkInOrOut shifts that
        /// mark.
        /// </summary>
        public bool AdjustMarkInOrOutEnable
        {
            get
            {
                if (_isMarkIn)
                {
                    if (_hasMarkIn)
                        return true;
                }
                else
                {
                    if (_hasMarkOut)
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Localized text chosen by whether mark-in or mark-out is being edited.
        /// </summary>
        public string Description
        {
            get 
            {
                if(_isMarkIn)
                    return Braveren.AppFramework.WPF.StringTranslator.GetString("MarkInOutControlDialog.Description.MarkIn");
                else
                    return Braveren.AppFramework.WPF.StringTranslator.GetString("MarkInOutControlDialog.Description.MarkOut");
            }
        }


        /// <summary>
        /// Mark-in is measured from mark-out and mark-out from mark-in, hence the crossed resource
        /// keys.
        /// </summary>
        public string FromMarkInOrOutText
        {
            get
            {
                if (_isMarkIn)
                    return Braveren.AppFramework.WPF.StringTranslator.GetString("MarkInOutControlDialog.FromMarkOut");
                else
                    return Braveren.AppFramework.WPF.StringTranslator.GetString("MarkInOutControlDialog.FromMarkIn");
            }
        }

        public string AdjustMarkInOrOutText
        {
            get
            {
                if (_isMarkIn)
                    return Braveren.AppFramework.WPF.StringTranslator.GetString("MarkInOutControlDialog.AdjustMarkIn");
                else
                    return Braveren.AppFramework.WPF.StringTranslator.GetString("MarkInOutControlDialog.AdjustMarkOut");
            }
        }

        /// <summary>
        /// A new mode recomputes the bounds and clamps its own value before the Mode notification
        /// is raised.
        /// </summary>
        public MarkerPositionMode Mode
        {
            get { return _mode; }
            set
            {
                if(_mode!=value)
                {
                    _mode = value;
                    SetMakerMaxandMinTime();
                    OnPropertyChanged("Mode");
                }
            }
        }

        public MTime MarkerMaxtime
        {
            get { return _markerMaxtime; }
            set 
            {
                if(_markerMaxtime!=value)
                {
                    _markerMaxtime=value;
                    OnPropertyChanged("MarkerMaxtime");
                }
            }
        }

        public MTime MarkerMintime
        {
            get { return _markerMintime; }
            set 
            {
                if (_markerMintime != value)
                {
                    _markerMintime = value;
                    OnPropertyChanged("MarkerMintime");
                }
            }
        }

        /// <summary>
        /// Each value setter clamps the incoming value to the bounds in force before comparing, so
        /// an out-of-range entry is stored as the nearest bound. Those bounds belong to the current
        /// Mode, which is why TimerStart and the Is...InEdit setters switch Mode first.
        /// </summary>
        public MTime AbsoluteTime
        {
            get { return _absoluteTime; }
            set 
            {
                GetLimitTime(ref value);
                if (_absoluteTime != value)
                {
                    _absoluteTime = value;
                    OnPropertyChanged("AbsoluteTime");
                }
            }
        }

        public MTime FromPlayheadTime
        {
            get { return _fromPlayheadTime; }
            set 
            {
                GetLimitTime(ref value);
                if (_fromPlayheadTime != value)
                {
                    _fromPlayheadTime = value;
                    OnPropertyChanged("FromPlayheadTime");
                }
            }
        }

        public MTime FromMarkInOrOutTime
        {
            get { return _fromMarkInOrOutTime; }
            set 
            {
                GetLimitTime(ref value);
                if (_fromMarkInOrOutTime != value)
                {
                    _fromMarkInOrOutTime = value;
                    OnPropertyChanged("FromMarkInOrOutTime");
                }
            }
        }

        public MTime AdjustMarkInOrOutTime
        {
            get { return _adjustMarkInOrOutTime; }
            set 
            {
                GetLimitTime(ref value);
                if (_adjustMarkInOrOutTime != value)
                {
                    _adjustMarkInOrOutTime = value;
                    OnPropertyChanged("AdjustMarkInOrOutTime");
                }
            }
        }

        public double FrameRate
        {
            get { return _frameRate; }
        }

        /// <summary>
        /// Turning editing on selects Absolute, while turning it off leaves Mode unchanged. Mode
        /// therefore stays with whichever field last started editing, and the three setters below
        /// follow the same rule.
        /// </summary>
        public bool IsAbsoluteTimeInEdit
        {
            get { return _isAbsoluteTimeInEdit; }
            set 
            {
                if (_isAbsoluteTimeInEdit != value)
                {
                    _isAbsoluteTimeInEdit = value;
                    if (_isAbsoluteTimeInEdit)
                        Mode = MarkerPositionMode.Absolute;
                    OnPropertyChanged("IsAbsoluteTimeInEdit");
                }
            }
        }

        public bool IsFromPlayheadTimeInEdit
        {
            get { return _isFromPlayheadTimeInEdit; }
            set 
            {
                if (_isFromPlayheadTimeInEdit != value)
                {
                    _isFromPlayheadTimeInEdit = value;
                    if (_isFromPlayheadTimeInEdit)
                        Mode = MarkerPositionMode.FromPlayhead;
                    OnPropertyChanged("IsFromPlayheadTimeInEdit");
                }
            }
        }

        public bool IsFromMarkInOrOutTimeInEdit
        {
            get { return _isFromMarkInOrOutTimeInEdit; }
            set 
            {
                if (_isFromMarkInOrOutTimeInEdit != value)
                {
                    _isFromMarkInOrOutTimeInEdit = value;
                    if (_isFromMarkInOrOutTimeInEdit)
                        Mode = MarkerPositionMode.FromMarkInOrOut;
                    OnPropertyChanged("IsFromMarkInOrOutTimeInEdit");
                }
            }
        }

        public bool IsAdjustMarkInOrOutTimeInEdit
        {
            get { return _isAdjustMarkInOrOutTimeInEdit; }
            set 
            {
                if (_isAdjustMarkInOrOutTimeInEdit != value)
                {
                    _isAdjustMarkInOrOutTimeInEdit = value;
                    if (_isAdjustMarkInOrOutTimeInEdit)
                        Mode = MarkerPositionMode.AdjustMarkInOrOut;
                    OnPropertyChanged("IsAdjustMarkInOrOutTimeInEdit");
                }
            }
        }
        #endregion
    }
}
