/*
 * Lets the user type a time as hours, minutes, seconds and frames, and keeps that time within
 * MinTime and MaxTime. Text flows both ways: losing focus parses the box into Time through
 * ConvertToTime, and any change to Time clamps it and writes it back through the seconds-to-time
 * converter, with FrameRate supplying the frame rate. The text saved when the box gains focus is
 * restored if parsing fails. A key filter limits typing to digits, separator keys, minus and
 * editing keys.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class MarkerInputControl : UserControl
    {
        /// <summary>
        /// Changing Time clamps and reformats the box. A clamp inside that callback sets Time
        /// again, which runs the callback once more, nested inside the first call.
        /// </summary>
        public static readonly DependencyProperty TimeProperty = DependencyProperty.Register("Time", typeof(MTime), typeof(MarkerInputControl),
          new PropertyMetadata(new MTime(0), (d, e) =>
          {
              (d as MarkerInputControl).TimePropertyChanged(e);
          }));

        public static readonly DependencyProperty MinTimeProperty = DependencyProperty.Register("MinTime", typeof(MTime), typeof(MarkerInputControl),
         new PropertyMetadata(MTime.MInfinity));

        public static readonly DependencyProperty MaxTimeProperty = DependencyProperty.Register("MaxTime", typeof(MTime), typeof(MarkerInputControl),
          new PropertyMetadata(MTime.PInfinity));

        /// <summary>
        /// Frames per second, used both as the converter parameter when formatting and as the
        /// divisor when turning frames into seconds.
        /// </summary>
        public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register("FrameRate", typeof(double), typeof(MarkerInputControl),
          new PropertyMetadata(0.0));

        /// <summary>
        /// True from the moment the text box gains focus until it loses focus.
        /// </summary>
        public static readonly DependencyProperty IsInEditProperty = DependencyProperty.Register("IsInEdit", typeof(bool), typeof(MarkerInputControl),
          new PropertyMetadata(false));


        public MTime Time
        {
            get { return (MTime)GetValue(TimeProperty); }
            set { SetValue(TimeProperty, value); }
        }

        private void TimePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            UpdateText();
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

        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }

        public bool IsInEdit
        {
            get { return (bool)GetValue(IsInEditProperty); }
            set { SetValue(IsInEditProperty, value); }
        }

        /// <summary>
        /// Holds the box contents at focus gain, so they can be put back when the typed text cannot
        /// be parsed.
        /// </summary>
        private string oldText;
        private ValueConverterSecondsToTime s_t_conv = new ValueConverterSecondsToTime();

        public MarkerInputControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The Time callback does not fire for the default value, so the callback alone would never
        /// format the initial default of 0.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the box from the value Time holds at load.
            ConvertToString(Time);
        }

        private void numTextBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Numerical Keypad
            if (((e.Key >= Key.NumPad0) && (e.Key <= Key.NumPad9))
                // Keys which are always allowed
                || (((e.Key >= Key.D0) && (e.Key <= Key.D9))
                || ((e.Key == Key.Back) || (e.Key == Key.Left) || (e.Key == Key.Right)
                || (e.Key == Key.Decimal) || (e.Key == Key.OemPeriod) || (e.Key == Key.Subtract)
                || (e.Key == Key.OemMinus) || (e.Key == Key.Return) || (e.Key == Key.Enter)
                || (e.Key == Key.Oem1) || (e.Key == Key.Oem2) || (e.Key == Key.Oem3) || (e.Key == Key.Oem4) || (e.Key == Key.Oem5) || (e.Key == Key.Oem6) || (e.Key == Key.Oem7) || (e.Key == Key.Oem8))))
            {
                // Even allowed keys are rejected when any modifier, such as Shift or Ctrl, is
                // held.
                if (e.KeyboardDevice.Modifiers != ModifierKeys.None)
                {
                    e.Handled = true;
                }
            }
            else
            {
                //Other invalid keys are blocked.
                e.Handled = true;
            }
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            IsInEdit = false;
            UpdateTime();
        }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            IsInEdit = true;
            oldText = numTextBox.Text;
        }

        /// <summary>
        /// Setting Time already clamps and reformats through the callback, and the checks after it
        /// repeat that on the stored value. Example: with a MaxTime of 10 seconds, input that
        /// parses to 12 leaves Time at 10.
        /// </summary>
        private void UpdateTime()
        {
            MTime ttmp = MTime.Unassigned;
            if (!ConvertToTime(numTextBox.Text, ref ttmp))
            {
                numTextBox.Text = oldText;
                return;
            }
            Time = ttmp;
            if (Time > MaxTime)
            {
                Time = MaxTime;
            }
            if (Time < MinTime)
            {
                Time = MinTime;
            }

            ConvertToString(Time);
        }

        /// <summary>
        /// The max check runs first, so if MinTime exceeds MaxTime the value ends at MinTime.
        /// </summary>
        private void UpdateText()
        {
            if (Time > MaxTime)
            {
                Time = MaxTime;
            }
            if (Time < MinTime)
            {
                Time = MinTime;
            }

            ConvertToString(Time);
        }

        /// <summary>
        /// The converter gets the seconds as its value and FrameRate as its parameter. Whatever it
        /// returns replaces the box text, or null if the result is not a string.
        /// </summary>
        private void ConvertToString(MTime time)
        {
            string text = s_t_conv.Convert(time.Seconds, typeof(string), FrameRate, null) as string;
            numTextBox.Text = text;
        }

        /// <summary>
        /// Parser states: Start reads the first number, Sign follows a separator, and Number reads
        /// digits after a separator or after a leading minus.
        /// </summary>
        public enum TextBoxInPutState
        {
            Start,
            Number,
            Sign
        }

        /// <summary>
        /// Splits the text on any non-digit character into at most four numbers, read from the
        /// right as frames, seconds, minutes and hours, then carries overflow upward. It returns
        /// false, leaving time untouched, for empty input, a leading or doubled separator, or a
        /// fifth field followed by a separator.
        /// </summary>
        private bool ConvertToTime(string text, ref MTime time)
        {
            string sign = "";
            int intHave = 0;
            TextBoxInPutState inputState = TextBoxInPutState.Start;
            double[] newdouble = new double[4];
            string newd = "";
            for (int i = 0; i < text.Length; i++)
            {
                switch (inputState)
                {
                    case TextBoxInPutState.Start:
                        // Only a minus at the very first character sets the sign, because the
                        // index is fixed at 0 and the state leaves Start at once.
                        if (text[0] == '-')
                        {
                            sign = "-";
                            inputState = TextBoxInPutState.Number;
                        }
                        else if (text[i] >= '0' && text[i] <= '9')
                        {
                            newd = newd + text[i];
                        }
                        else
                        {
                            // A separator with no digits before it, or a separator that is the
                            // final character, rejects the input.
                            if (string.IsNullOrEmpty(newd) || i == text.Length - 1)
                            {
                                return false;
                            }
                            double tmpDouble;
                            double.TryParse(newd, out tmpDouble);
                            newdouble[intHave++] = tmpDouble;
                            newd = "";
                            inputState = TextBoxInPutState.Sign;
                        }
                        break;
                    case TextBoxInPutState.Number:
                        if (text[i] >= '0' && text[i] <= '9')
                        {
                            newd = newd + text[i];
                        }
                        else
                        {
                            // After a leading minus, newd can be empty here, and the failed parse
                            // stores 0. For example, "-:5" reads as 0 seconds and 5 frames, then
                            // negated.
                            double tmpDouble;
                            double.TryParse(newd, out tmpDouble);
                            if (intHave > 3)
                            {
                                return false;
                            }
                            newdouble[intHave++] = tmpDouble;
                            newd = "";
                            inputState = TextBoxInPutState.Sign;
                            if (intHave > 3)
                            {
                                break;
                            }
                        }
                        break;
                    case TextBoxInPutState.Sign:
                        // Two non-digits in a row reject the input.
                        if (text[i] >= '0' && text[i] <= '9')
                        {
                            newd = newd + text[i];
                            inputState = TextBoxInPutState.Number;
                        }
                        else
                        {
                            return false;
                        }
                        break;

                }//end switch
            }//end for
            // Stores the trailing number, which has no separator after it to trigger storage
            // inside the loop.
            if (intHave <= 3 && !string.IsNullOrEmpty(newd))
            {
                double tmpDouble;
                double.TryParse(newd, out tmpDouble);
                newdouble[intHave++] = tmpDouble;
            }
            int hour = 0;
            int minute = 0;
            int second = 0;
            int frame = 0;

            // Example: "1:02:15" gives three fields, so minute 1, second 2 and frame 15.
            switch (intHave)
            {
                case 0:
                    return false;
                case 1:
                    frame = (int)newdouble[0];
                    break;
                case 2:
                    frame = (int)newdouble[1];
                    second = (int)newdouble[0];
                    break;
                case 3:
                    frame = (int)newdouble[2];
                    second = (int)newdouble[1];
                    minute = (int)newdouble[0];
                    break;
                case 4:
                    frame = (int)newdouble[3];
                    second = (int)newdouble[2];
                    minute = (int)newdouble[1];
                    hour = (int)newdouble[0];
                    break;
            }
            // Carry example at 30 fps: 75 frames become 2 more seconds and 15 frames, since the
            // seconds sum is truncated and the frame count is taken modulo the rate.
            if (frame >= FrameRate)
            {
                second = (int)(second + frame / FrameRate);
                frame = (int)(frame % FrameRate);
            }
            if (second >= 60)
            {
                minute = minute + second / 60;
                second = second % 60;
            }
            if (minute >= 60)
            {
                hour = hour + minute / 60;
                minute = minute % 60;
            }
            // Continuing "1:02:15" at 30 fps: 60 + 2 + 15/30 gives 62.5 seconds, and a leading
            // minus then negates it.
            time = (MTime)(hour * 3600 + minute * 60 + second + frame / (FrameRate));
            if (!string.IsNullOrEmpty(sign))
            {
                time = -time;
            }
            return true;
        }
    }
}
