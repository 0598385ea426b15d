/*
 * Shows an MTime as text and lets the user edit it in place, turning typed input back into a time.
 * Time changes flow through UpdateTime, which formats the seconds with a per-instance
 * ValueConverterSecondsToTime into Text, passing FrameRate as the parameter when ShowFrames is on;
 * every Text or TextFormat change then rebuilds FormattedText. A mouse-down on the view text
 * starts a 200 ms timer: if a second click arrives before it ticks, edit mode opens empty in
 * FreeEditMode, otherwise it keeps the text in FullEditMode. Leaving edit mode parses Text, snaps
 * it to a frame, clamps it to MinTime and MaxTime, and then either runs SeekCommand or sets Time.
 * The flags _internalchange, _bforceupdate, _ignoreFocus and _changingControlType guard the
 * reentrant property and focus callbacks this cycle triggers.
 */
#region using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

#endregion using directives

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class TimeControl : TimeControlBase
    {
        #region DependencyProperties

        /// <summary>
        /// Text defaults to "0"; each change recomputes FormattedText from TextFormat.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text",
            typeof (string),
            typeof (TimeControl),
            new PropertyMetadata("0",
                                 (d, e) => ((TimeControl) d).TextPropertyChangedCallback(e)));

        /// <summary>
        /// Each change of Time reformats Text through UpdateTime, or only refreshes oldText while
        /// editing.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register(
            "Time",
            typeof (MTime),
            typeof (TimeControl),
            new PropertyMetadata(new MTime(0), (d, e) => ((TimeControl) d).TimePropertyChanged(e)));

        /// <summary>
        /// Defaults to minus infinity, so with no bound set a committed edit is not clamped from
        /// below.
        /// </summary>
        public static readonly DependencyProperty MinTimeProperty = DependencyProperty.Register(
            "MinTime",
            typeof (MTime),
            typeof (TimeControl),
            new PropertyMetadata(MTime.MInfinity, TimeRangePropertyChanged));

        /// <summary>
        /// Defaults to plus infinity, so with no bound set a committed edit is not clamped from
        /// above.
        /// </summary>
        public static readonly DependencyProperty MaxTimeProperty = DependencyProperty.Register(
            "MaxTime",
            typeof (MTime),
            typeof (TimeControl),
            new PropertyMetadata(MTime.PInfinity, TimeRangePropertyChanged));

        /// <summary>
        /// With the default of 0, no frame alignment is done on commit and the frame digits of
        /// integer input add nothing.
        /// </summary>
        public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register(
            "FrameRate",
            typeof (double),
            typeof (TimeControl),
            new PropertyMetadata(0d, (d, e) => ((TimeControl) d).FrameRatePropertyChanged(e)));

        public static readonly DependencyProperty ValidationErrorProperty = DependencyProperty.Register(
            "ValidationError",
            typeof (TimeControlValidationError),
            typeof (TimeControl),
            new PropertyMetadata(TimeControlValidationError.Valid));

        /// <summary>
        /// When set, a committed edit that changes the time is passed to this command as seconds
        /// text instead of being written to Time.
        /// </summary>
        public static readonly DependencyProperty SeekCommandProperty = DependencyProperty.Register(
            "SeekCommand",
            typeof (ICommand),
            typeof (TimeControl));
        #endregion DependencyProperties

        #region RoutedEvents

        /// <summary>
        /// Raised after an edit is committed by Enter, by loss of keyboard focus or by the inner
        /// edit control's accept event, even when the text could not be parsed.
        /// </summary>
        public static readonly RoutedEvent TimeAcceptedEvent = EventManager.RegisterRoutedEvent(
            "TimeAccepted", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (TimeControl));

        public event RoutedEventHandler TimeAccepted
        {
            add { AddHandler(TimeAcceptedEvent, value); }
            remove { RemoveHandler(TimeAcceptedEvent, value); }
        }

        /// <summary>
        /// Raised after Escape or the inner edit control's reject event, once Text has been put
        /// back to oldText.
        /// </summary>
        public static readonly RoutedEvent TimeRejectedEvent = EventManager.RegisterRoutedEvent(
            "TimeRejected", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (TimeControl));

        public event RoutedEventHandler TimeRejected
        {
            add { AddHandler(TimeRejectedEvent, value); }
            remove { RemoveHandler(TimeRejectedEvent, value); }
        }

        /// <summary>
        /// Only UpdateText raises this event.
        /// </summary>
        public static readonly RoutedEvent TimeChangedEvent = EventManager.RegisterRoutedEvent(
            "TimeChanged", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (TimeControl));

        public event RoutedEventHandler TimeChanged
        {
            add { AddHandler(TimeChangedEvent, value); }
            remove { RemoveHandler(TimeChangedEvent, value); }
        }

        #endregion RoutedEvents

        #region Helper members


        /// <summary>
        /// Updates the Text property from the Time property.
        /// </summary>
        public void UpdateTime()
        {
            // Unassigned and infinite times are shown as 0 seconds.
            double seconds = 0;

            if (Time.IsAssigned)
            {
                if (!Time.IsInfinity)
                {
                    seconds = Time.Seconds;
                }
            }

            object arg = null;

            // The frame rate goes to the converter as its parameter only when frames are shown;
            // otherwise the parameter is null.
            if (ShowFrames)
            {
                arg = FrameRate;
            }

            var result = (string) s_t_conv.Convert(seconds, typeof (String), arg, null);

            // While editing, the new value only replaces oldText, so the user's typing is not
            // overwritten and Escape or an emptied box restores the latest time.
            if (IsInEditMode)
            {
                oldText = result;
            }
            else
            {
                SetTextImpl(result);
            }
        }

        private void SetTextImpl(string res)
        {
            Text = res;
        }


        /// <summary>
        /// Reparses Text and writes it back in canonical form, turning NaN or infinite parse
        /// results into 0, then raises TimeChanged; unlike the edit-mode commit it does not touch
        /// Time.
        /// </summary>
        private void UpdateText()
        {
            object arg = null;
            if (ShowFrames)
            {
                arg = FrameRate;
            }

            var current_time =
                (double)s_t_conv.ConvertBack(Text, typeof(double), arg, null);

            if (double.IsNaN(current_time) || double.IsInfinity(current_time))
            {
                current_time = 0;
            }

            var result = s_t_conv.Convert(current_time, typeof(String), arg, null) as string;

            SetTextImpl(result);
            RaiseEvent(new RoutedEventArgs(TimeChangedEvent, this));
        }

        #endregion Helper members

        #region EditDP

        public static readonly DependencyProperty IsEditableProperty =
            DependencyProperty.Register("IsEditable",
                                        typeof(bool), typeof(TimeControl), new PropertyMetadata(true));

        /// <summary>
        /// IsEditable
        /// </summary>
        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        #endregion EditDP


        /// <summary>
        /// Selects which presentation is active: ViewMode outside editing, FullEditMode after a
        /// single click, FreeEditMode after a double click.
        /// </summary>
        public static readonly DependencyProperty CurrentControlTypeProperty =
            DependencyProperty.Register("CurrentControlType",
                                        typeof(CurrentControlType), typeof(TimeControl),
                                        new PropertyMetadata(CurrentControlType.ViewMode));

        /// <summary>
        /// True only while the CLR setter below writes CurrentControlType, so reject events raised
        /// by the edit control being swapped out are ignored.
        /// </summary>
        private bool _changingControlType = false;

        public CurrentControlType CurrentControlType
        {
            get { return (CurrentControlType)GetValue(CurrentControlTypeProperty); }
            set
            {
                _changingControlType = true;
                SetValue(CurrentControlTypeProperty, value);
                _changingControlType = false;
            }
        }

        #region
        /// <summary>
        /// The stored value can be true while IsEditable is false; the getter masks it, so
        /// IsInEditMode reads false until editing is allowed again.
        /// </summary>
        public static readonly DependencyProperty IsInEditModeProperty = DependencyProperty.Register("IsInEditMode", typeof (bool), typeof (TimeControl),
                                     new PropertyMetadata(false, (d, e) => ((TimeControl) d).EditModePropertyChangedCallback(e)));

        /// <summary>
        /// _internalchange marks the setter's own SetValue so the change callback and the setter do
        /// not re-run; _ignoreFocus stops lost-focus commits while leaving edit mode; _bforceupdate
        /// lets the setter run its logic when the stored value already equals the requested one.
        /// </summary>
        private bool _internalchange, _ignoreFocus, _bforceupdate;

        /// <summary>
        /// Reached when IsInEditMode is set from outside, for example by a binding; the stored
        /// value has then already changed, so the force flag makes the setter apply the enter or
        /// leave logic that its equality check would otherwise skip.
        /// </summary>
        private void EditModePropertyChangedCallback(DependencyPropertyChangedEventArgs e)
        {
            if(_internalchange)
                return;
            _bforceupdate = true;
            IsInEditMode = IsInEditMode;
        }

        public bool IsInEditMode
        {
            get { return IsEditable && (bool)GetValue(IsInEditModeProperty); }
            set
            {
                if(_internalchange)
                    return;

                // Nothing happens unless editing is allowed and the mode really changes or a
                // forced update is pending.
                if (IsEditable && (value != IsInEditMode || _bforceupdate))
                {
                    _bforceupdate = false;
                    if (value)
                    {
                        //entering in edit mode, reset _LostFocus flag
                        _ignoreFocus = false;
                        // oldText keeps the shown text so that Escape, rejection or empty input
                        // can restore it.
                        oldText = Text;

                        // step 1 -- set the CurrentControlType
                        if (_bCellEditMode)
                            CurrentControlType = CurrentControlType.FullEditMode;
                        else
                        {
                            // Erase the current content
                            SetTextImpl("");
                            // A double click therefore starts from an empty box in FreeEditMode,
                            // while a single click keeps the text.
                            CurrentControlType = CurrentControlType.FreeEditMode;
                        }
                    }
                    else
                    {
                        // Set before any work, so focus moves caused by leaving edit mode do not
                        // trigger another commit from the lost-focus handler.
                        _ignoreFocus = true;
                        try
                        {
                            // Empty text or a lone minus sign counts as no input and puts the
                            // previous text back without changing Time.
                            if (Text == null || Text == "" || Text == "-")
                            {
                                SetTextImpl(oldText);
                            }
                            else
                            {
                                double t = 0;
								int iModeTime = 0;
                                // Plain digits are read as packed fields by IntepretIntInput;
                                // anything else, such as text containing separators, goes to the
                                // converter's ConvertBack.
                                if(Int32.TryParse(Text, out iModeTime))
                                {
                                    t = IntepretIntInput(iModeTime);
                                }
                                else
                                {
                                    object arg = null;
                                    if (ShowFrames)
                                    {
                                        arg = FrameRate;
                                    }

                                    t = (double)s_t_conv.ConvertBack(Text, typeof(double), arg, null);
                                }

                                MTime new_time = new MTime(t);

                                //because Time is based on MTime which might not fit the frames of the source, we need to align it.
                                if(!Double.IsNaN(FrameRate) && FrameRate > 0.0)
                                {
                                    // One frame lasts 1/FrameRate seconds; if the aligned value is
                                    // earlier than the entered time, one frame is added. For
                                    // example, at 25 fps an aligned 1.04 for an entered 1.05
                                    // becomes 1.08.
                                    MTime aligned_time = new MTime(t).Align(1.0 / FrameRate);
                                    new_time = aligned_time < new_time ? aligned_time + (MTime)(1.0/FrameRate) : aligned_time;
                                }

                                // MaxTime is applied first and MinTime last, so if MinTime exceeds
                                // MaxTime the result is MinTime.
                                if(new_time > MaxTime)
                                    new_time = MaxTime;
                                if(new_time < MinTime)
                                    new_time = MinTime;

                                object arg1 = null;
                                if (ShowFrames)
                                {
                                    arg1 = FrameRate;
                                }

                                // Text is rewritten in canonical form from the aligned, clamped
                                // time, so the box shows what was actually committed.
                                var result = s_t_conv.Convert(new_time.Seconds, typeof(String), arg1, null);
                                SetTextImpl(result as string);
                                // An unchanged time causes neither a seek nor a Time write.
                                if (new_time != Time)
                                {
                                    if(SeekCommand != null)
                                    {
                                        // The seconds are passed as a string from double.ToString
                                        // in the current culture; Time itself is left for the
                                        // command's handler to update.
                                        SeekCommand.Execute(new_time.Seconds.ToString());
                                    }
                                    else
                                    {
                                        Time = new_time;
                                    }
                                }
                            }
                        }
                        catch
                        {}

                        // Any exception from parsing or seeking is swallowed above, so the control
                        // still returns to ViewMode with whatever text is present.
                        CurrentControlType = CurrentControlType.ViewMode;
                    }

                    // The guard stops EditModePropertyChangedCallback from re-entering the setter
                    // while the stored value is written.
                    _internalchange = true;
                    SetValue(IsInEditModeProperty, value);

                    // After leaving edit mode, focus moves to the previous element in tab order.
                    if(!value)
                        MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));


                    _internalchange = false;
                }
            }
        }

        #endregion

        #region ShowSecondsAndLess

        public static readonly DependencyProperty ShowSecondsAndLessProperty =
            DependencyProperty.Register("ShowSecondsAndLess",
                                        typeof(bool), typeof(TimeControl),
                                        new PropertyMetadata(false,
                                            (obj, e) => ((TimeControl)obj).ShowSecondsAndLessPropertyChangedCallback(e)));

        public bool ShowSecondsAndLess
        {
            get { return (bool)GetValue(ShowSecondsAndLessProperty); }
            set { SetValue(ShowSecondsAndLessProperty, value); }
        }

        private void ShowSecondsAndLessPropertyChangedCallback(DependencyPropertyChangedEventArgs e)
        {
            // Only updates the converter; the shown Text keeps its old form until something calls
            // UpdateTime, such as a Time, FrameRate or ShowFrames change.
            s_t_conv.OnlySecondsAndLess = ShowSecondsAndLess;
        }

        #endregion ShowSecondsAndLess

        #region EditModeClickItem

        public static readonly DependencyProperty EditModeClickItemProperty = DependencyProperty.Register("EditModeClickItem",
                                        typeof(int), typeof(TimeControl),
                                        new PropertyMetadata(0));

        /// <summary>
        /// Holds which quarter of the view text was last clicked, 0 to 3, as computed in
        /// ViewModeTextBlockMouseDown.
        /// </summary>
        public int EditModeClickItem
        {
            get { return (int)GetValue(EditModeClickItemProperty); }
            set { SetValue(EditModeClickItemProperty, value); }
        }
        #endregion EditModeClickItem

        #region ShowFrames

        private bool _showFrames;
        /// <summary>
        /// A plain field, not a dependency property; setting it reformats Text at once through
        /// UpdateTime. It decides both the converter parameter and how integer input is split.
        /// </summary>
        public bool ShowFrames
        {
            get
            {
                return _showFrames;
            }
            set
            {
                _showFrames = value;
                UpdateTime();
            }
        }
        #endregion ShowFrames

        #region IgnoreLostFocusAcceptEvent

        private bool _ignoreLostFocusAcceptEvent;
        public bool IgnoreLostFocusAcceptEvent
        {
            get
            {
                return _ignoreLostFocusAcceptEvent;
            }
            set
            {
                _ignoreLostFocusAcceptEvent = value;
            }
        }

        #endregion IgnoreLostFocusAcceptEvent

        #region TextFormat

        /// <summary>
        /// Identifies the <see cref="TextFormat"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TextFormatProperty =
            DependencyProperty.Register(
                "TextFormat",
                typeof(string),
                typeof(TimeControl),
                new PropertyMetadata(
                    "{0}",
                    (d, e) => ((TimeControl)d).TextPropertyChangedCallback(e),
                    (d, o) => ((TimeControl)d).TextFormatCoerceValue(o)
                )
            );

        /// <summary>
        /// Gets or sets the text format string.
        /// </summary>
        public string TextFormat
        {
            get { return (string)GetValue(TextFormatProperty); }
            set { SetValue(TextFormatProperty, value); }
        }

        /// <summary>
        /// Coerces the <see cref="TextFormat"/> value.
        /// </summary>
        /// <param name="baseValue">The base value.</param>
        private object TextFormatCoerceValue(object baseValue)
        {
            // Null, empty or non-string values fall back to "{0}", which shows Text unchanged.
            string format = baseValue as string;
            if (string.IsNullOrEmpty(format))
            {
                format = "{0}";
            }

            return format;
        }

        #endregion TextFormat

        #region FormattedText

        /// <summary>
        /// Identifies the <see cref="FormattedText"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FormattedTextProperty =
            DependencyProperty.Register(
                "FormattedText",
                typeof(string),
                typeof(TimeControl),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the formatted text that is displayed.
        /// </summary>
        public string FormattedText
        {
            get { return (string)GetValue(FormattedTextProperty); }
            set { SetValue(FormattedTextProperty, value); }
        }

        #endregion FormattedText

        /// <summary>
        /// Does nothing, so changing MinTime or MaxTime neither reclamps Time nor refreshes Text;
        /// clamping happens only when an edit is committed.
        /// </summary>
        private static void TimeRangePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Measures the 200 ms window that separates a single click from a double click on the view
        /// text.
        /// </summary>
        private readonly DispatcherTimer _clickTimer;
        /// <summary>
        /// Set when a second click lands while the timer runs; read when the timer ticks.
        /// </summary>
        private bool _click;
        /// <summary>
        /// The text shown before editing started, refreshed by UpdateTime during edits.
        /// </summary>
        private string oldText;
        /// <summary>
        /// True starts editing in FullEditMode with the text kept; ClickTimerTick sets it from the
        /// click count.
        /// </summary>
        private bool _bCellEditMode = true;


        /// <summary>
        /// Each instance has its own converter, so ShowSecondsAndLess on one control does not
        /// change the formatting of another.
        /// </summary>
        private readonly Braveren.AppFramework.WPF.ValueConverterSecondsToTime s_t_conv = new Braveren.AppFramework.WPF.ValueConverterSecondsToTime();

        public TimeControl()
        {
            InitializeComponent();

            Focusable = true;
            FocusVisualStyle = null;

            // Replaces the raw "0" default of Text with the converter's formatting of the default
            // Time.
            UpdateTime();

            // Created disabled; ViewModeTextBlockMouseDown starts it on the first click.
            _clickTimer = new DispatcherTimer {Interval = TimeSpan.FromMilliseconds(200), IsEnabled = false};
            _clickTimer.Tick += ClickTimerTick;
        }

        #region IText IsEditable

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private void TextPropertyChangedCallback(DependencyPropertyChangedEventArgs e)
        {
            // Text fills placeholder {0}; a format that refers to a higher index makes
            // string.Format throw FormatException.
            FormattedText = string.Format(TextFormat, Text);
        }
        #endregion

        #region IMTime
        public MTime Time
        {
            get { return (MTime)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        private void TimePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateTime();
        }

        public MTime MinTime
        {
            get { return (MTime)GetValue(MinTimeProperty); }
            set { SetValue(MinTimeProperty, value); }
        }

        public MTime MaxTime
        {
            get { return (MTime)GetValue(MaxTimeProperty); }
            set { SetValue(MaxTimeProperty, value); }
        }

        /// <summary>The validation state of the shown time, for the skin to show.</summary>
        public TimeControlValidationError ValidationError
        {
            get { return (TimeControlValidationError)GetValue(ValidationErrorProperty); }
            set { SetValue(ValidationErrorProperty, value); }
        }
        #endregion

        #region FrameRateDp

        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }

        private void FrameRatePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateTime();
        }
        #endregion FrameRateDp

        #region SeekCommandDp

        public ICommand SeekCommand
        {
            get { return (ICommand)GetValue(SeekCommandProperty); }
            set { SetValue(SeekCommandProperty, value); }
        }
        #endregion SeekCommandDp

        #region EventHandling

        #region TextBox event handling

        private void TextBoxLoaded(object sender, RoutedEventArgs e)
        {
            // Focuses the edit box and selects everything as soon as it loads, so the first
            // keystroke replaces the shown time.
            var tb = sender as BraverenInfoTextBox;
            tb.Focus();
            tb.SelectAll();
        }

        private void TextBoxLostFocus(object sender, RoutedEventArgs e)
        {

        }

        private void TextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // While edit mode is being left, _ignoreFocus is set, so the focus change this causes
            // cannot commit a second time.
            if (!_ignoreFocus)
            {
                // Focus moving to the control itself keeps editing; moving anywhere else commits
                // and raises TimeAccepted.
                if (e.NewFocus != this)
                {
                    IsInEditMode = false;
                    e.Handled = true;
                    RaiseEvent(new RoutedEventArgs(TimeAcceptedEvent));
                }
            }
        }

        private void TextBoxPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            int i = 0;
            bool bInputAccept = false;

            // A minus sign is accepted only into an empty box, so it can only lead the number.
            // Other input is accepted only if int.TryParse succeeds on it, as for a typed digit,
            // so letters, colons and dots are blocked.
            if (e.Text == "-"
                && String.IsNullOrEmpty((sender as TextBox).Text))
            {
                bInputAccept = true;
            }
            else if (int.TryParse(e.Text, out i))
                bInputAccept = true;

            if (bInputAccept)
            {
                e.Handled = false;
                base.OnPreviewTextInput(e);
            }
            else
                e.Handled = true;
        }

        private void TextBoxKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the edit through the IsInEditMode setter and then raises TimeAccepted.
            if (e.Key == Key.Return)
            {
                IsInEditMode = false;
                e.Handled = true;

                RaiseEvent(new RoutedEventArgs(TimeAcceptedEvent));
            }
            else if (e.Key == Key.Escape)
            {
                // The restored text still runs through the commit path when edit mode ends, so
                // Time changes only if oldText parses to a different time.
                Text = oldText;
                IsInEditMode = false;
                e.Handled = true;

                RaiseEvent(new RoutedEventArgs(TimeRejectedEvent));
            }
        }
        #endregion TextBox event handling

        /// <summary>
        /// Reads digits typed without separators as right-aligned fields: the last two digits are
        /// frames when ShowFrames is set, otherwise the last three are milliseconds; then come two
        /// digits each for seconds, minutes and hours. For example, 1023500 without frames gives
        /// 500 ms, 23 s and 10 min, or 623.5 s; 12310 at 25 fps gives 10 frames (0.4 s), 23 s and 1
        /// min, or 83.4 s. No field is limited to 59, digits beyond the hour field are dropped, and
        /// the sign of the input is applied to the total.
        /// </summary>
        private double IntepretIntInput(int iInput)
        {
            double result = 0;

            double valueSign = 1.0;
            if(iInput < 0)
            {
                valueSign = -1.0;
                iInput *= -1;
            }

            if(iInput > 0)
            {
                int iNextLevel = iInput;

                //decode the frames first
                if(ShowFrames)
                {
                    iInput = iNextLevel/100;
                    int presumed_frames = iNextLevel - (iInput*100);
                    // With FrameRate 0 or below, the frame digits are discarded.
                    if(FrameRate > 0)
                        result += presumed_frames/FrameRate;
                }
                else
                {
                    iInput = iNextLevel/1000;
                    int mili_seconds = iNextLevel - (iInput*1000);
                    result += mili_seconds/1000.0;

                }

                iNextLevel = iInput;

                if(iInput > 0)
                {
                    // In seconds-only mode everything left of the subsecond digits counts as
                    // seconds, and any total above 59 is capped at the last frame of second 59,
                    // which is 59.96 at 25 fps, or 59.999 without a frame rate.
                    if (ShowSecondsAndLess)
                    {
                        result += iInput;
                        if (result > 59)
                        {
                            // set it to the max-value, 59 sec 60 Frame
                            if(FrameRate > 0)
                                result = 59 + (FrameRate-1)*(1.0/FrameRate);
                            else
                                result = 59.999;
                        }
                    }
                    else
                    {
                        iInput = iNextLevel/100;
                        int secs = iNextLevel - (iInput*100);
                        result += secs;

                        iNextLevel = iInput;

                        if (iInput > 0)
                        {
                            iInput = iNextLevel/100;
                            int minute = iNextLevel - (iInput*100);
                            result += minute*60;

                            iNextLevel = iInput;

                            if (iInput > 0)
                            {
                                iInput = iNextLevel/100;
                                int hour = iNextLevel - (iInput*100);
                                result += hour*60*60;
                            }
                        }
                    }
                }
            }

            return valueSign*result;
        }

        #region TextBlock event handling

        /// <summary>
        /// Handles acceptance from the inner edit control: it leaves edit mode, which commits the
        /// text, and then raises TimeAccepted.
        /// </summary>
        private void TimeEditControlTimeAccepted(object sender, EventArgs e)
        {
            IsInEditMode = false;

            RaiseEvent(new RoutedEventArgs(TimeAcceptedEvent));
        }

        private void TimeEditControlTimeRejected(object sender, EventArgs e)
        {
            if (_changingControlType)
                // sender control will be unloaded, ignore it!
                return;

            // Puts back the pre-edit text before leaving edit mode, so the commit path sees the
            // old value.
            Text = oldText;
            IsInEditMode = false;

            RaiseEvent(new RoutedEventArgs(TimeRejectedEvent));
        }

        private void ViewModeTextBlockMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A non-editable control ignores clicks entirely, including the click-region
            // bookkeeping.
            if (!IsEditable)
            {
                return;
            }

            int clickItem = 0;
            FrameworkElement element = sender as FrameworkElement;
            if (element != null && element.ActualWidth > 0)
            {
                double x = e.GetPosition(element).X;
                // The element's width is split into four equal bands numbered 0 to 3. For example,
                // width 200 and x 130 gives floor(130/50) = 2, while a click at the very right
                // edge (x 200) gives 4, which is capped to 3. A zero-width element leaves
                // clickItem at 0.
                clickItem = Convert.ToInt32(Math.Floor(x / (element.ActualWidth / 4)));
                clickItem = Math.Min(clickItem, 3);
            }

            // In seconds-only mode bands 0 and 1 are reported as band 2.
            if (ShowSecondsAndLess && clickItem < 2)
                clickItem = 2;

            EditModeClickItem = clickItem;
            // The first click starts the timer with _click cleared; a second click inside the 200
            // ms window only sets _click, and the tick decides the edit mode.
            if (_clickTimer.IsEnabled == false)
            {
                _click = false;
                _clickTimer.Start();
            }
            else
            {
                _click = true;
            }

            // Marked handled so the mouse-down does not bubble further.
            e.Handled = true;
        }
        #endregion TextBlock event handling

        #region EditTimer

        private void ClickTimerTick(object sender, EventArgs e)
        {
            // Stopping first means the next click starts a fresh window.
            _clickTimer.Stop();

            //set the flag for the Edit Mode to either cell mode, or full edit mode
            _bCellEditMode = !_click;

            //enter in edit mode
            IsInEditMode = true;
        }
        #endregion EditTimer

        #endregion EventHandling
    }

    /// <summary>
    /// Empty UserControl subclass that TimeControl derives from; it adds no members.
    /// </summary>
    public class TimeControlBase : UserControl
    {
    }
}
