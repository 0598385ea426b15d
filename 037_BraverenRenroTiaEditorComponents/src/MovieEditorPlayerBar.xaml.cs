using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Playerbar based on MovieEditorPlayerBarBase.
    /// 
    /// The ClipName is displayed with an add add asterisk,
    /// if the current clip is dirty as well as an logn readonly,
    /// if the current clip is readonly.
    /// 
    /// Asterisk and long redaonly translations can be configured as simple properties.
    /// </summary>
    public partial class MovieEditorPlayerBar
    {
        /// <summary>
        /// Defaults to false, so the fullscreen button is shown unless a host sets this.
        /// </summary>
        public static readonly DependencyProperty HideFullScreenButtonProperty =
            DependencyProperty.Register(
                "HideFullScreenButton", typeof(bool), typeof(MovieEditorPlayerBar),
                new FrameworkPropertyMetadata(false));

        public bool HideFullScreenButton
        {
            get { return (bool) GetValue(HideFullScreenButtonProperty); }
            set { SetValue(HideFullScreenButtonProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the trim mode button is requested unless a host turns it off.
        /// </summary>
        public static readonly DependencyProperty ShowTrimModeButtonProperty =
            DependencyProperty.Register(
                "ShowTrimModeButton", typeof(bool), typeof(MovieEditorPlayerBar),
                new FrameworkPropertyMetadata(true));

        public bool ShowTrimModeButton
        {
            get { return (bool) GetValue(ShowTrimModeButtonProperty); }
            set { SetValue(ShowTrimModeButtonProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the time control is shown unless a host hides it.
        /// </summary>
        public static readonly DependencyProperty IsTimeControlVisibleProperty =
            DependencyProperty.Register(
                "IsTimeControlVisible", typeof(bool), typeof(MovieEditorPlayerBar),
                new PropertyMetadata(true));

        public bool IsTimeControlVisible
        {
            get { return (bool) GetValue(IsTimeControlVisibleProperty); }
            set { SetValue(IsTimeControlVisibleProperty, value); }
        }

        public MovieEditorPlayerBar()
        {
            // Builds the XAML tree. Its bindings use ElementName=playerbar, so they resolve
            // against this control's own properties.
            InitializeComponent();
        }
    }
}
