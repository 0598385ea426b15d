/*
 * Provides a two-button switch that routes a clip as audio and video together, video only, or
 * audio only, held in SourceCategoryMode. Each button click toggles between AV and its own single
 * category and then recomputes VideoMode. Whenever SourceCategoryMode changes, its property
 * callback recomputes the two internal button state values and VideoMode, so these follow the mode
 * however it was set. IsVideo and HasAudio only decide whether a single category may return to AV.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for VideoAudioSwitch.xaml
    /// </summary>
    public partial class VideoAudioSwitch : VideoAudioSwitchBase
    {
        /// <summary>
        /// Loads the control's XAML content.
        /// </summary>
        public VideoAudioSwitch()
        {
            InitializeComponent();
        }

        /// <summary>
        /// UpdateVideoMode is called after the toggle as well as from the property callback, so
        /// VideoMode is recomputed even when the toggle leaves the mode unchanged.
        /// </summary>
        private void btVideo_Click(object sender, RoutedEventArgs e)
        {
            ToggleVideoClipRoutingMode();
            UpdateVideoMode();
        }

        /// <summary>
        /// Follows the same sequence as the video button, using the audio toggle.
        /// </summary>
        private void btAudio_Click(object sender, RoutedEventArgs e)
        {
            ToggleAudioClipRoutingMode();
            UpdateVideoMode();
        }      
    }

    /// <summary>
    /// Holds the switch's dependency properties and the mode logic, so VideoAudioSwitch only has to
    /// forward clicks.
    /// </summary>
    public class VideoAudioSwitchBase : UserControl
    {
        /// <summary>
        /// VideoMode has no change callback. It starts true and is rewritten by UpdateVideoMode,
        /// which makes it false only in Video mode.
        /// </summary>
        public static readonly DependencyProperty VideoModeProperty =
            DependencyProperty.Register(
              "VideoMode",                              // Property's name as a string
              typeof(bool),                             // Type of the property
              typeof(VideoAudioSwitchBase),               // Owner of the property
              new FrameworkPropertyMetadata(true)
            );

        /// <summary>
        /// IsVideo and HasAudio both default to true, and together they decide whether a
        /// single-category mode may switch back to AV.
        /// </summary>
        public static readonly DependencyProperty IsVideoProperty =
            DependencyProperty.Register(
              "IsVideo",                                // Property's name as a string
              typeof(bool),                             // Type of the property
              typeof(VideoAudioSwitchBase),               // Owner of the property
              new FrameworkPropertyMetadata(
              true,                       // Default value for the property
              new PropertyChangedCallback(IsVideoPropertyChangedCallback))
            );

        public static readonly DependencyProperty HasAudioProperty =
            DependencyProperty.Register(
              "HasAudio",                                // Property's name as a string
              typeof(bool),                             // Type of the property
              typeof(VideoAudioSwitchBase),               // Owner of the property
              new FrameworkPropertyMetadata(
              true,
              new PropertyChangedCallback(HasAudioPropertyChangedCallback))
            );

        public static readonly DependencyProperty IsPlayableProperty =
            DependencyProperty.Register(
              "IsPlayable",                             // Property's name as a string
              typeof(bool),                             // Type of the property
              typeof(VideoAudioSwitchBase),               // Owner of the property
              new FrameworkPropertyMetadata(
              true,
              new PropertyChangedCallback(PPropertyChangedCallback))
            );

        /// <summary>
        /// Starts at None, for which neither toggle changes anything, both button states are 0 and
        /// VideoMode is true.
        /// </summary>
        public static readonly DependencyProperty SourceCategoryModeProperty =
            DependencyProperty.Register(
              "SourceCategoryMode",                             // Property's name as a string
              typeof(SourceCategories),                             // Type of the property
              typeof(VideoAudioSwitchBase),               // Owner of the property
              new FrameworkPropertyMetadata( SourceCategories.None,
              new PropertyChangedCallback(SourceCategoryModePropertyChangedCallback))
            );

        /// <summary>
        /// Registered only for use inside this class; UpdateAudioVideoButtonState sets it to 1 in
        /// AV or Video mode and to 0 otherwise.
        /// </summary>
        static readonly DependencyProperty AudioButtonStateProperty =
            DependencyProperty.Register(
              "AudioButtonState",                               // Property's name as a string
              typeof(int),                                      // Type of the property
              typeof(VideoAudioSwitchBase),                     // Owner of the property
              new FrameworkPropertyMetadata(0));

        /// <summary>
        /// UpdateAudioVideoButtonState sets this to 1 in AV or Audio mode and to 0 otherwise.
        /// </summary>
        static readonly DependencyProperty VideoButtonStateProperty =
            DependencyProperty.Register(
              "VideoButtonState",                               // Property's name as a string
              typeof(int),                                      // Type of the property
              typeof(VideoAudioSwitchBase),                     // Owner of the property
              new FrameworkPropertyMetadata(0));

        public VideoAudioSwitchBase()
        {}

        public bool VideoMode
        {
            get { return (bool)GetValue(VideoModeProperty); }
            set { SetValue(VideoModeProperty, value); }
        }

        public bool IsVideo
        {
            get { return (bool)GetValue(IsVideoProperty); }
            set { SetValue(IsVideoProperty, value); }
        }

        private static void IsVideoPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public bool HasAudio
        {
            get { return (bool)GetValue(HasAudioProperty); }
            set { SetValue(HasAudioProperty, value); }
        }

        private static void HasAudioPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public bool IsPlayable
        {
            get { return (bool)GetValue(IsPlayableProperty); }
            set { SetValue(IsPlayableProperty, value); }
        }

        private static void PPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        public SourceCategories SourceCategoryMode
        {
            get { return (SourceCategories)GetValue(SourceCategoryModeProperty); }
            set { SetValue(SourceCategoryModeProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when SourceCategoryMode actually changes value, so both button
        /// states and VideoMode are refreshed after every mode change, including changes made from
        /// outside the buttons.
        /// </summary>
        private static void SourceCategoryModePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VideoAudioSwitchBase control = d as VideoAudioSwitchBase;
            if (null != control)
            {
                control.UpdateAudioVideoButtonState();
                control.UpdateVideoMode();
            }
        }

        int AudioButtonState
        {
            get { return (int)GetValue(AudioButtonStateProperty); }
            set { SetValue(AudioButtonStateProperty, value); }
        }

        int VideoButtonState
        {
            get { return (int)GetValue(VideoButtonStateProperty); }
            set { SetValue(VideoButtonStateProperty, value); }
        }

        /// <summary>
        /// AV becomes Video. Video returns to AV only when IsVideo and HasAudio are both true,
        /// otherwise it stays, and Audio, None and any other mode are left as they are. For
        /// example, in Video mode with HasAudio false, clicking the video button changes nothing.
        /// </summary>
        protected void ToggleVideoClipRoutingMode()
        {

            switch (SourceCategoryMode)
            {
                case SourceCategories.AV:
                    SourceCategoryMode = SourceCategories.Video;
                    break;

                case SourceCategories.Video:
                    if (IsVideo && HasAudio)
                    {
                        SourceCategoryMode = SourceCategories.AV;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Mirrors the video toggle: AV becomes Audio, and Audio returns to AV only when IsVideo
        /// and HasAudio are both true.
        /// </summary>
        protected void ToggleAudioClipRoutingMode()
        {

            switch (SourceCategoryMode)
            {
                case SourceCategories.AV:
                    SourceCategoryMode = SourceCategories.Audio;
                    break;

                case SourceCategories.Audio:
                    if (IsVideo && HasAudio)
                    {
                        SourceCategoryMode = SourceCategories.AV;
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Each button state is 1 in AV and in the other button's single category. In Video mode
        /// the audio state is 1 and the video state is 0, in Audio mode the reverse holds, in AV
        /// both are 1 and in None both are 0.
        /// </summary>
        protected void UpdateAudioVideoButtonState()
        {
            switch (SourceCategoryMode)
            {
                case SourceCategories.AV:
                case SourceCategories.Video:
                    AudioButtonState = 1;
                    break;

                default:
                    AudioButtonState = 0;
                    break;
            }


            switch (SourceCategoryMode)
            {
                case SourceCategories.AV:
                case SourceCategories.Audio:
                    VideoButtonState = 1;
                    break;
                default:
                    VideoButtonState = 0;
                    break;
            }


        }

        /// <summary>
        /// VideoMode is false only in Video mode; AV, Audio, None and any other category give true.
        /// </summary>
        protected void UpdateVideoMode()
        {
            bool bNewVideoMode;
            switch (SourceCategoryMode)
            {
                case SourceCategories.AV:
                case SourceCategories.Audio:
                    bNewVideoMode=true;
                    break;
                case SourceCategories.Video:
                    bNewVideoMode = false;
                    break;
                default:
                    bNewVideoMode = true;
                    break;
            }

            // Assigning only on a difference leaves an equal value from elsewhere, such as a
            // binding, in place, since SetValue would replace it with a local value.
            if (bNewVideoMode != VideoMode)
                VideoMode = bNewVideoMode;

        }
    }
}
