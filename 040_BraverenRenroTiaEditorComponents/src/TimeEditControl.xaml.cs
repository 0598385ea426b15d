/*
 * A WPF user control for editing a timecode string of the form hh:mm:ss.ff through four
 * NumbersOnlyTextBox fields for hours, minutes, seconds and frames. When the control loads, Text
 * is split into the boxes and the field chosen by EditModeClickItem gets focus. Return, or focus
 * leaving all four boxes, rebuilds Text from the boxes, carrying overflow using the frame rate,
 * and raises TimeAccepted; Escape raises TimeRejected and leaves Text untouched. The constructor
 * chains the boxes left to right so the key handler can move between them. _ignoreFocus stops the
 * focus loss that follows an accept or reject from committing a second time.
 */
#region Using directives

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using VideoStandard = Braveren.RenroTia.ElromexTools.VideoStandard;

#endregion

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Interaction logic for TimeEditControl.xaml
    /// </summary>
    public partial class TimeEditControl : UserControl
    {
        /// <summary>
        /// Both events carry empty EventArgs; handlers read the result from Text.
        /// </summary>
        public event EventHandler TimeAccepted;
        public event EventHandler TimeRejected;

        /// <summary>
        /// Text is parsed into the boxes only in the Loaded handler, so changes made to it after
        /// loading do not reach the boxes.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
          "Text", typeof(string), typeof(TimeEditControl), new FrameworkPropertyMetadata(string.Empty) );


        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
            "IsEditable", typeof(bool), typeof(TimeEditControl), new FrameworkPropertyMetadata(true));

        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        public static readonly DependencyProperty IgnoreLostFocusAcceptEventProperty = DependencyProperty.Register(
            "IgnoreLostFocusAcceptEvent", typeof(bool), typeof(TimeEditControl), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// Specifies the Navigation Visibility.
        /// </summary>
        public static readonly DependencyProperty NavigationVisibilityProperty = DependencyProperty.Register(
            "NavigationVisibility", typeof(Visibility), typeof(TimeEditControl), new FrameworkPropertyMetadata(Visibility.Collapsed));

        // Specifies whether to ignore the accept event when the focus is lost.
        // Setting it to false means that the TimeAccepted event is sent to the application.
        public bool IgnoreLostFocusAcceptEvent
        {
            get { return (bool)GetValue(IgnoreLostFocusAcceptEventProperty); }
            set { SetValue(IgnoreLostFocusAcceptEventProperty, value); }
        }

        public Visibility NavigationVisibility
        {
            get { return (Visibility)GetValue(NavigationVisibilityProperty); }
            set { SetValue(NavigationVisibilityProperty, value); }
        }

        /// <summary>
        /// The change callback forwards to ShowSecondsAndLessChanged so the layout follows the
        /// property.
        /// </summary>
        public static readonly DependencyProperty ShowSecondsAndLessProperty = DependencyProperty.Register(
        "ShowSecondsAndLess", typeof(bool), typeof(TimeEditControl), new PropertyMetadata(false, (d, e) => { ((TimeEditControl)d).ShowSecondsAndLessPropertyChanged(e); }));


        public bool ShowSecondsAndLess
        {
            get { return (bool)GetValue(ShowSecondsAndLessProperty); }
            set { SetValue(ShowSecondsAndLessProperty, value); }
        }

        /// <summary>
        /// 0.0 means no frame rate; UpdateFromTextBoxes then writes 30 or 25 back into this
        /// property.
        /// </summary>
        public static readonly DependencyProperty FrameRateProperty = DependencyProperty.Register(
        "FrameRate", typeof(double), typeof(TimeEditControl), new PropertyMetadata(0.0));

        public double FrameRate
        {
            get { return (double)GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }
        private void ShowSecondsAndLessPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            ShowSecondsAndLessChanged();
        }

        /// <summary>
        /// Hiding hours and minutes moves seconds, the separator label and frames into columns 2 to
        /// 4 and unlinks the seconds box from the minutes box, so leftward navigation stops at
        /// seconds. The hidden boxes keep their values and still count when Text is rebuilt.
        /// </summary>
        public void ShowSecondsAndLessChanged()
        {
            if (ShowSecondsAndLess)
            {
                TextBox1.Visibility = Visibility.Collapsed;
                Label1.Visibility = Visibility.Collapsed;
                TextBox2.Visibility = Visibility.Collapsed;
                Label2.Visibility = Visibility.Collapsed;
                TextBox3.SetValue(Grid.ColumnProperty, 2);
                TextBox3.SetValue(Grid.ColumnSpanProperty, 1);
                TextBox4.SetValue(Grid.ColumnProperty, 4);
                TextBox4.SetValue(Grid.ColumnSpanProperty, 1);
                Label3.SetValue(Grid.ColumnProperty, 3);
                Label3.SetValue(Grid.ColumnSpanProperty, 1);
                GetTextBox(2).LeftTexBox = null;
            }
            else
            {
                TextBox1.Visibility = Visibility.Visible;
                Label1.Visibility = Visibility.Visible;
                TextBox2.Visibility = Visibility.Visible;
                Label2.Visibility = Visibility.Visible;
                TextBox3.SetValue(Grid.ColumnProperty, 4);
                TextBox3.SetValue(Grid.ColumnSpanProperty, 1);
                TextBox4.SetValue(Grid.ColumnProperty, 6);
                TextBox4.SetValue(Grid.ColumnSpanProperty, 1);
                Label3.SetValue(Grid.ColumnProperty, 5);
                Label3.SetValue(Grid.ColumnSpanProperty, 1);
                // Showing all fields restores columns 4 to 6 and the link from seconds back to
                // minutes.
                GetTextBox(2).LeftTexBox = GetTextBox(1);
            }
        }

        // The EditModeClickItem specifies one of the editable fields beginning with 0 for the
        // hours and up to 3 if this is a framestamp box.
        public static readonly DependencyProperty EditModeClickItemProperty = DependencyProperty.Register(
        "EditModeClickItem", typeof(int), typeof(TimeEditControl), new PropertyMetadata(0));

        /// <summary>
        /// Values of 4 or more leave keyboard focus where it is when the control loads.
        /// </summary>
        public int EditModeClickItem
        {
            get { return (int)GetValue(EditModeClickItemProperty); }
            set { SetValue(EditModeClickItemProperty, value); }
        }

        /// <summary>
        /// True if any one of the four boxes is in its default state, not only when all of them
        /// are.
        /// </summary>
        public bool IsDefaultState
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (GetTextBox(i).IsInDefaultState)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public bool IsTimecodeFocused
        {
            get
            {
                for (int i = 0; i < 4; i++)
                {
                    if (GetTextBox(i).IsFocused)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Set just before TimeAccepted or TimeRejected is raised and cleared on Loaded; while set,
        /// losing focus does nothing.
        /// </summary>
        private bool _ignoreFocus;

        public TimeEditControl()
        {
            InitializeComponent();

            // Indexes -1 and 4 give null, so hours has no left neighbour and frames no right one;
            // each box is limited to 99.
            for (int i = 0; i < 4; i++)
            {
                GetTextBox(i).LeftTexBox = GetTextBox(i - 1);
                GetTextBox(i).RightTexBox = GetTextBox(i + 1);
                GetTextBox(i).MaxNumber = 99;
            }

            this.Loaded += TimeEditControlLoaded;
        }

        void TimeEditControlLoaded(object sender, RoutedEventArgs e)
        {
            // The boxes must be filled before focus is placed so the focused field already shows
            // its value.
            UpdateFromText();

            if (EditModeClickItem < 4)
            {
                Keyboard.Focus(GetTextBox(EditModeClickItem)); // Set focus on the mouse clicked item
            }

            _ignoreFocus = false;
        }

        private void UpdateFromText()
        {
            // Pieces are matched from the right: the last is frames, then seconds, minutes and
            // hours, and pieces beyond four are skipped. For example "01:02:03.04" gives 1, 2, 3,
            // 4 and "12.5" gives second 12 and frame 5. A piece that fails to parse stays 0, as
            // does an empty Text.
            string[] splitArray = Text.Split(new[] { ':', '.' });
            int hour = 0, minute = 0, second = 0, frame = 0;
            int index = splitArray.Length - 1;
            int SplitArrayIndex = 0;

            for (; index >= 0; index--, SplitArrayIndex++)
            {
                switch (index)
                {
                    case 0:
                        int.TryParse(splitArray[SplitArrayIndex], out frame);
                        break;

                    case 1:
                        int.TryParse(splitArray[SplitArrayIndex], out second);
                        break;

                    case 2:
                        int.TryParse(splitArray[SplitArrayIndex], out minute);
                        break;

                    case 3:
                        int.TryParse(splitArray[SplitArrayIndex], out hour);
                        break;

                    default:
                        break;
                }
            }

            // set contents of the actual text boxes shown to
            // the user
            TextBox1.Value = hour;
            TextBox2.Value = minute;
            TextBox3.Value = second;
            TextBox4.Value = frame;
        }

        private void UpdateFromTextBoxes()
        {
            int hours = TextBox1.Value;
            int minutes = TextBox2.Value;
            int seconds = TextBox3.Value;
            int frames = TextBox4.Value;

            // Writing the default also changes the FrameRate property seen by the host.
            if (this.FrameRate == 0)
            {
                // if no framerate is provided, set the framerate to NTSC or PAL
                this.FrameRate = (VideoStandard.Default == VideoStandard.NTSC) ? 30 : 25;
            }

            // Rounds to the nearest whole rate, so 29.97 becomes 30 and 23.976 becomes 24.
            int fps = (int)(this.FrameRate + 0.5);

            // Overflow carries upward: at 25 fps, 00:00:59.30 becomes seconds 60 and frames 5,
            // then minutes 1 and seconds 0, giving 00:01:00.05. Only hours are capped, at 99.
            seconds += frames / fps;
            frames %= fps;
            minutes += seconds / 60;
            seconds %= 60;
            hours += minutes / 60;
            minutes %= 60;

            if (hours > 99)
            {
                hours = 99;
            }

            Text = string.Format("{0:D02}:{1:D02}:{2:D02}.{3:D02}", hours, minutes, seconds, frames);
        }

        private void UpdateTextBoxes()
        {
            // Make sure this is either populated or empty.
            if (TextBox1.IsInDefaultState)
                TextBox1.ResetToDefaultDigits();

            if (TextBox2.IsInDefaultState)
                TextBox2.ResetToDefaultDigits();

            if (TextBox3.IsInDefaultState)
                TextBox3.ResetToDefaultDigits();

            if (TextBox4.IsInDefaultState)
                TextBox4.ResetToDefaultDigits();
        }

        private void PanelPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // CurrentTextBox is null when focus is outside the four boxes, so no caret jumping
            // happens then.
            if (CurrentTextBox != null)
            {
                if (CurrentTextBox.CaretIndex == CurrentTextBox.InputsCount)
                {
                    // With the caret at the end of a box, any key other than Back, Clear or Left
                    // is swallowed and focus moves right; the keystroke is not typed into the next
                    // box. Return and Escape still reach the branches below because they test the
                    // key, not Handled.
                    if (e.Key != Key.Back && e.Key != Key.Clear && e.Key != Key.Left)
                    {
                        e.Handled = true;
                        CurrentTextBox.JumpToRightTextBox();
                    }
                }

                if (CurrentTextBox.CaretIndex == 0)
                {
                    // At the start of a box, Back, Clear and Left move focus to the left box
                    // instead of acting inside the current one.
                    if (e.Key == Key.Back || e.Key == Key.Clear || e.Key == Key.Left)
                    {
                        e.Handled = true;
                        CurrentTextBox.JumpToLeftTextBox();
                    }
                }
            }

            if (e.Key == Key.Escape)
            {
                e.Handled = true;

                // _ignoreFocus is set only when a handler exists, so with no listener a later
                // focus loss still commits Text.
                if (TimeRejected != null)
                {
                    _ignoreFocus = true;
                    TimeRejected(this, new EventArgs());
                }

                return;
            }
            else if (e.Key == Key.Return)  // accept events
            {
                e.Handled = true;
                // Text is rebuilt before TimeAccepted is raised so handlers read the new value.
                UpdateFromTextBoxes();

                if (TimeAccepted != null)
                {
                    _ignoreFocus = true;
                    TimeAccepted(this, new EventArgs());
                }

                return;
            }
        }

        private NumbersOnlyTextBox CurrentTextBox
        {
            get { return Keyboard.FocusedElement as NumbersOnlyTextBox; }
        }

        /// <summary>
        /// Indexes outside 0 to 3 return null, which the constructor uses as the end of the
        /// neighbour chain.
        /// </summary>
        private NumbersOnlyTextBox GetTextBox(int index)
        {
            switch (index)
            {
                case 0:
                    return TextBox1;

                case 1:
                    return TextBox2;

                case 2:
                    return TextBox3;

                case 3:
                    return TextBox4;

                default:
                    return null;
            }
        }

        private void OnTextBoxValueChanged(object sender, EventArgs e)
        {
            // Value changes that arrive before the control has loaded are ignored.
            if (IsLoaded)
            {
                UpdateTextBoxes();
            }
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Moving focus between the four boxes is not a commit; moving anywhere else rebuilds
            // Text even when IgnoreLostFocusAcceptEvent suppresses the TimeAccepted event.
            if (!_ignoreFocus &&
                e.NewFocus != TextBox1 &&
                e.NewFocus != TextBox2 &&
                e.NewFocus != TextBox3 &&
                e.NewFocus != TextBox4)
            {
                e.Handled = true;
                UpdateFromTextBoxes();

                if (TimeAccepted != null && !IgnoreLostFocusAcceptEvent)
                {
                    _ignoreFocus = true;
                    TimeAccepted(this, new EventArgs());
                }
            }
        }
    }
}
