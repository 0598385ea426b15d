/*
 * Provides the shared base control for movie editor player bars: a UserControl whose dependency
 * properties carry clip state, time values and commands for bindings. DisplayedClipText has no
 * storage of its own and is rebuilt on each read from ClipName, IsClipDirty and IsClipReadOnly.
 * Each of those three properties has a change callback that raises PropertyChanged for
 * DisplayedClipText, so a binding to it re-reads the text. The remaining properties only store
 * values with defaults and run no code when they change.
 */
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{

    /// <summary>
    /// Common base for moivie editor playerbars.
    /// 
    /// The ClipName is displayed with an add add asterisk,
    /// if the current clip is dirty as well as an logn readonly,
    /// if the current clip is readonly.
    /// 
    /// Asterisk and long redaonly translations can be configured as simple properties.
    /// </summary>
    public class MovieEditorPlayerBarBase : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised only through OnPropertyChanged, and only for DisplayedClipText; the dependency
        /// properties notify bindings through the WPF property system instead.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify listeners that a property has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, so this check avoids a NullReferenceException
            // when no binding is listening.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Defines a more decent formatting to indicate,
        /// that there are read only or dirty clips.
        /// </summary>
        public string DisplayedClipText
        {
            // Built fresh on each get. For example, ClipName "Intro" that is dirty and read-only
            // gives "Intro*" followed by a space and the bracketed translated read-only text,
            // while a clean, writable clip gives just "Intro".
            get
            {
                StringBuilder displayText = new StringBuilder();

                // A null ClipName appends nothing, so the result then starts with the marker or is
                // empty.
                displayText.Append(ClipName);
                if (IsClipDirty)
                {
                    displayText.Append("*");
                }
                if (IsClipReadOnly)
                {
                    // The label is looked up through StringTranslator with the key
                    // MECNS.ClipReadOnly on every read, then wrapped as a space and the text in
                    // square brackets, after any asterisk.
                    displayText.AppendFormat(" [{0}]", StringTranslator.GetString("MECNS.ClipReadOnly"));
                }

                return displayText.ToString();
            }
        }

        /// <summary>
        /// Defaults to an empty string, and attaches OnClipNameChanged so that a new name refreshes
        /// DisplayedClipText.
        /// </summary>
        public static readonly DependencyProperty ClipNameProperty =
            DependencyProperty.Register("ClipName", typeof(string), typeof(MovieEditorPlayerBarBase),
                                        new FrameworkPropertyMetadata("", OnClipNameChanged));

        public string ClipName
        {
            get { return (string) GetValue(ClipNameProperty); }
            set { SetValue(ClipNameProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the effective value changes, so setting the same name again
        /// raises no notification.
        /// </summary>
        private static void OnClipNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MovieEditorPlayerBarBase) d).OnPropertyChanged("DisplayedClipText");
        }


        /// <summary>
        /// Follows the same pattern as ClipName: it defaults to false, and its callback makes
        /// bindings re-read DisplayedClipText so the asterisk appears or disappears.
        /// </summary>
        public static readonly DependencyProperty IsClipDirtyProperty =
            DependencyProperty.Register(
                "IsClipDirty", typeof(bool), typeof(MovieEditorPlayerBarBase),
                new FrameworkPropertyMetadata(false, OnIsClipDirtyChanged));

        public bool IsClipDirty
        {
            get { return (bool) GetValue(IsClipDirtyProperty); }
            set { SetValue(IsClipDirtyProperty, value); }
        }

        private static void OnIsClipDirtyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MovieEditorPlayerBarBase) d).OnPropertyChanged("DisplayedClipText");
        }

        /// <summary>
        /// Defaults to false; its callback refreshes DisplayedClipText so the read-only suffix
        /// follows this flag.
        /// </summary>
        public static readonly DependencyProperty IsClipReadOnlyProperty =
            DependencyProperty.Register("IsClipReadOnly", typeof(bool), typeof(MovieEditorPlayerBarBase),
                                        new FrameworkPropertyMetadata(false, OnIsClipReadOnlyChanged));

        public bool IsClipReadOnly
        {
            get { return (bool) GetValue(IsClipReadOnlyProperty); }
            set { SetValue(IsClipReadOnlyProperty, value); }
        }

        private static void OnIsClipReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((MovieEditorPlayerBarBase) d).OnPropertyChanged("DisplayedClipText");
        }


        /// <summary>
        /// A stored flag with no callback; changing it runs no code in this class, so any effect
        /// comes from whatever binds to it.
        /// </summary>
        public static readonly DependencyProperty IsTrimModeProperty =
            DependencyProperty.Register("IsTrimMode", typeof(bool), typeof(MovieEditorPlayerBarBase),
                                        new FrameworkPropertyMetadata(false));

        public bool IsTrimMode
        {
            get { return (bool) GetValue(IsTrimModeProperty); }
            set { SetValue(IsTrimModeProperty, value); }
        }


        /// <summary>
        /// Defaults to true, so a new player bar reports itself as playable until a consumer sets
        /// it to false.
        /// </summary>
        public static readonly DependencyProperty IsPlayableProperty =
            DependencyProperty.Register("IsPlayable", typeof(bool), typeof(MovieEditorPlayerBarBase),
                                        new FrameworkPropertyMetadata(true));

        public bool IsPlayable
        {
            get { return (bool) GetValue(IsPlayableProperty); }
            set { SetValue(IsPlayableProperty, value); }
        }

        /// <summary>
        /// Defaults to Collapsed, so the value stays hidden until a consumer sets it to Visible.
        /// </summary>
        public static readonly DependencyProperty MenuButtonVisibilityProperty =
            DependencyProperty.Register(
                "MenuButtonVisibility", typeof(Visibility), typeof(MovieEditorPlayerBarBase),
                new FrameworkPropertyMetadata(Visibility.Collapsed));

        public Visibility MenuButtonVisibility
        {
            get { return (Visibility) GetValue(MenuButtonVisibilityProperty); }
            set { SetValue(MenuButtonVisibilityProperty, value); }
        }

        /// <summary>
        /// The default is cast to double because a dependency property default must match the
        /// registered type exactly; an int 0 would make registration throw.
        /// </summary>
        public static readonly DependencyProperty FrameRateProperty =
            DependencyProperty.Register(
                "FrameRate", typeof(double), typeof(MovieEditorPlayerBarBase),
                new FrameworkPropertyMetadata((double) 0));

        public double FrameRate
        {
            get { return (double) GetValue(FrameRateProperty); }
            set { SetValue(FrameRateProperty, value); }
        }

        /// <summary>
        /// Position, Duration, MinTime and MaxTime all default to an MTime built from 0 and have no
        /// callbacks, so no order or range between them is enforced here.
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(
                "Position", typeof(MTime), typeof(MovieEditorPlayerBarBase),
                new FrameworkPropertyMetadata(new MTime(0)));

        public MTime Position
        {
            get { return (MTime) GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }


        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register(
                "Duration", typeof(MTime), typeof(MovieEditorPlayerBarBase),
                new FrameworkPropertyMetadata(new MTime(0)));

        public MTime Duration
        {
            get { return (MTime) GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }


        public static readonly DependencyProperty MinTimeProperty =
            DependencyProperty.Register("MinTime", typeof(MTime), typeof(MovieEditorPlayerBarBase),
                                        new FrameworkPropertyMetadata(new MTime(0)));

        public MTime MinTime
        {
            get { return (MTime) GetValue(MinTimeProperty); }
            set { SetValue(MinTimeProperty, value); }
        }


        public static readonly DependencyProperty MaxTimeProperty =
            DependencyProperty.Register("MaxTime", typeof(MTime), typeof(MovieEditorPlayerBarBase),
                                        new FrameworkPropertyMetadata(new MTime(0)));

        public MTime MaxTime
        {
            get { return (MTime) GetValue(MaxTimeProperty); }
            set { SetValue(MaxTimeProperty, value); }
        }


        #region Perform player actions by external components

        /// <summary>
        /// Holds a command supplied from outside and defaults to null; this class never executes
        /// it.
        /// </summary>
        public static readonly DependencyProperty SeekCommandProperty =
            DependencyProperty.Register("SeekCommand", typeof(ICommand), typeof(MovieEditorPlayerBarBase), new FrameworkPropertyMetadata(null));

        public ICommand SeekCommand
        {
            get { return (ICommand) GetValue(SeekCommandProperty); }
            set { SetValue(SeekCommandProperty, value); }
        }

        /// <summary>
        /// Registered under the name FullScreenCommand, which is the name that bindings and
        /// property paths use, while the field itself is FullScreenProperty and the CLR wrapper
        /// goes through that field.
        /// </summary>
        public static readonly DependencyProperty FullScreenProperty =
            DependencyProperty.Register(
                "FullScreenCommand", typeof(ICommand), typeof(MovieEditorPlayerBarBase),
                new FrameworkPropertyMetadata(null));

        public ICommand FullScreenCommand
        {
            get { return (ICommand) GetValue(FullScreenProperty); }
            set { SetValue(FullScreenProperty, value); }
        }

        #endregion
    }
}
