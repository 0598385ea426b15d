/*
 * Builds the player view's layout in code and forwards the bound player state to its
 * BraverenInlay. The constructor creates a two-row Grid. The inlay and the overlay holder share
 * the stretching first row, and the full-screen button sits right-aligned in the auto-height
 * second row. The inlay's hWnd and the button's command come from bindings on the DataContext.
 * IsPlaying, IsAssetLoaded and JobID reach the inlay only through their change callbacks, so a
 * value the inlay gets any other way is overwritten at the next change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// The control of the base player view: the player's inlay, a holder for an overlay control
    /// over it, and the full-screen button. The inlay shows the model's player window (hWnd) and
    /// job; the view binds the state properties below to the model.
    /// </summary>
    public class BasePlayerControl : UserControl
    {
        /// <summary>
        /// Has no change callback, so it only stores the value for bindings and readers.
        /// </summary>
        public static readonly DependencyProperty IsFullScreenProperty =
            DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(BasePlayerControl), new PropertyMetadata(false));

        /// <summary>
        /// Each new value is copied into the inlay's IsPlaying.
        /// </summary>
        public static readonly DependencyProperty IsPlayingProperty =
            DependencyProperty.Register("IsPlaying", typeof(bool), typeof(BasePlayerControl), new PropertyMetadata(false, OnIsPlayingChanged));

        /// <summary>
        /// Controls whether the inlay is visible; see OnIsAssetLoadedChanged.
        /// </summary>
        public static readonly DependencyProperty IsAssetLoadedProperty =
            DependencyProperty.Register("IsAssetLoaded", typeof(bool), typeof(BasePlayerControl), new PropertyMetadata(false, OnIsAssetLoadedChanged));

        /// <summary>
        /// The default must be written 0u: a plain 0 is an int, and WPF rejects a default value
        /// whose type does not match the registered uint.
        /// </summary>
        public static readonly DependencyProperty JobIDProperty =
            DependencyProperty.Register("JobID", typeof(uint), typeof(BasePlayerControl), new PropertyMetadata(0u, OnJobIDChanged));

        /// <summary>
        /// The three parts are created once with the control and never replaced, so every accessor
        /// below always returns the same instances.
        /// </summary>
        private readonly BraverenInlay _inlay = new BraverenInlay();
        private readonly Border _overlayControlHolder = new Border();
        private readonly Button _fullScreenButton = new Button();

        public BasePlayerControl()
        {
            Grid root = new Grid();
            root.RowDefinitions.Add(new RowDefinition());
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Change callbacks do not run for the default false, so the inlay is hidden here to
            // match IsAssetLoaded until it first becomes true.
            _inlay.Visibility = Visibility.Hidden;
            // OneWay: the player window handle flows only from the DataContext into the inlay,
            // never back.
            _inlay.SetBinding(BraverenInlay.hWndProperty, new Binding("hWnd") { Mode = BindingMode.OneWay });
            root.Children.Add(_inlay);
            // Goes into row 0 like the inlay and is added after it, so it is drawn on top of it.
            root.Children.Add(_overlayControlHolder);
            _fullScreenButton.SetBinding(Button.CommandProperty, new Binding("FullScreenCommand"));
            _fullScreenButton.HorizontalAlignment = HorizontalAlignment.Right;
            // Row 1 has Auto height, so the button takes only the height it needs and row 0 gets
            // the rest.
            Grid.SetRow(_fullScreenButton, 1);
            root.Children.Add(_fullScreenButton);
            Content = root;
        }

        public BasePlayerView View { get; set; }

        public BraverenInlay Inlay
        {
            get { return _inlay; }
        }

        public Border OverlayControlHolder
        {
            get { return _overlayControlHolder; }
        }

        public Button FullScreenButton
        {
            get { return _fullScreenButton; }
        }

        public bool IsFullScreen
        {
            get { return (bool)GetValue(IsFullScreenProperty); }
            set { SetValue(IsFullScreenProperty, value); }
        }

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }

        public bool IsAssetLoaded
        {
            get { return (bool)GetValue(IsAssetLoadedProperty); }
            set { SetValue(IsAssetLoadedProperty, value); }
        }

        public uint JobID
        {
            get { return (uint)GetValue(JobIDProperty); }
            set { SetValue(JobIDProperty, value); }
        }

        /// <summary>
        /// Returns the same instance as Inlay.
        /// </summary>
        public BraverenInlay GetInlay()
        {
            return _inlay;
        }

        public void ForceUpdateOneFrame()
        {
            _inlay.ForceUpdateOneFrame();
        }

        /// <summary>
        /// The cast holds because these properties are registered with BasePlayerControl as the
        /// owner.
        /// </summary>
        private static void OnIsPlayingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BasePlayerControl)d)._inlay.IsPlaying = (bool)e.NewValue;
        }

        /// <summary>
        /// True shows the inlay. False uses Hidden rather than Collapsed, so the inlay keeps its
        /// layout space.
        /// </summary>
        private static void OnIsAssetLoadedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BasePlayerControl)d)._inlay.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Runs only when the job id really changes, and copies it to the inlay.
        /// </summary>
        private static void OnJobIDChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BasePlayerControl)d)._inlay.JobID = (uint)e.NewValue;
        }
    }
}
