/*
 * Runs a picture slideshow with optional background music for a WPF view. A source list sets the
 * position range. Every position change goes through SetPositionCore, which updates the capability
 * flags and starts an off-thread image load; the loaded image is placed in the attached view's
 * transition view. While running, a dispatcher timer advances one position per DisplayDuration,
 * and at the end it either pauses or wraps. Audio files are scanned from the music folder and
 * played in a sorted rotation, with volume and mute persisted through the settings service. Values
 * from the shared slideshow settings object are copied in at construction and on every change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.IO;
using Microsoft.Win32;
using System.Reflection.Emit;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    public class MediaPlayerWPF : IPhotoMediaPlayer, IMediaPlayer, INotifyPropertyChanged
    {
        #region public properties

        public bool IsLooping { get { return m_IsLooping; } set { if (m_IsLooping != value) { m_IsLooping = value; OnPropertyChanged("IsLooping"); } } }
        /// <summary>
        /// Changing the duration also retimes an existing play timer, so a running slideshow picks
        /// up the new interval without restarting; before the first Run there is no timer and the
        /// value is read only when the timer is created.
        /// </summary>
        public TimeSpan DisplayDuration { get { return m_DisplayDuration; } set{ if (m_DisplayDuration != value) { m_DisplayDuration = value; if(m_PlayTimer != null) { m_PlayTimer.Interval = m_DisplayDuration; } OnPropertyChanged("DisplayDuration"); } } }
        public TimeSpan TransitionDuration { get { return m_TransitionDuration; } set { if (m_TransitionDuration != value) { m_TransitionDuration = value; OnPropertyChanged("TransitionDuration"); } } }

        /// <summary>
        /// Turning music on rescans the music folder before setting the Music capability; turning
        /// it off only clears the flag and leaves a running audio player alone until Stop.
        /// </summary>
        public bool IsPlayingMusic { get { return m_IsPlayingMusic; } set { if (m_IsPlayingMusic != value) { m_IsPlayingMusic = value; if (m_IsPlayingMusic) UpdateAudioFiles(); if (m_IsPlayingMusic) SetCurrentCaps(MediaPlayerCapabilities.Music); else ClearCurrentCaps(MediaPlayerCapabilities.Music); OnPropertyChanged("IsPlayingMusic"); } } }
        /// <summary>
        /// The folder is rescanned only while music is on; otherwise the new path is used when
        /// IsPlayingMusic is next switched on.
        /// </summary>
        public string MusicFolder { get { return m_MusicFolder; } set { if (m_MusicFolder != value) { m_MusicFolder = value; if (m_IsPlayingMusic) UpdateAudioFiles(); OnPropertyChanged("MusicFolder"); } } }

        public bool IsNoImageUpscale { get { return m_IsNoImageUpscale; } set { if (m_IsNoImageUpscale != value) { m_IsNoImageUpscale = value; OnPropertyChanged("IsNoImageUpscale"); } } }

        public MediaPlayerCapabilities AvailableCapabilities { get { return m_AvailableCaps; } private set { if (m_AvailableCaps != value) { m_AvailableCaps = value; OnPropertyChanged("AvailableCapabilities"); } } }
        public MediaPlayerCapabilities CurrentCapabilities { get { return m_CurrentCaps; } private set { if (m_CurrentCaps != value) { m_CurrentCaps = value; OnPropertyChanged("CurrentCapabilities"); } } }

        /// <summary>
        /// Replacing a source first resets capabilities, the range to 0..0 and the position to -1,
        /// then grants SlideShow and Transition. Only IList sources set the upper bound, as Count -
        /// 1, so a three-item list gives 0..2 and an empty list gives 0..-1. No image is loaded
        /// here; the first one appears on the next position change.
        /// </summary>
        public object Source { get { return m_Source; } set { if (m_Source != value) { if (m_Source != null) { ClearCurrentCaps(); MinPosition = 0; MaxPosition = 0; m_CurrentPosition = -1; } m_Source = value; if (m_Source != null) { SetCurrentCaps(MediaPlayerCapabilities.SlideShow | MediaPlayerCapabilities.Transition); IList l = m_Source as IList; if (l != null) { MaxPosition = l.Count - 1; } } OnPropertyChanged("Source"); } } }
        /// <summary>
        /// Accepts any object, including null.
        /// </summary>
        public bool CanHandleSource(object source) { return true; }

        /// <summary>
        /// Any external position change pauses playback first, so stepping or seeking during a
        /// slideshow stops the timer; the value is then ignored if it is unchanged or out of range.
        /// </summary>
        public long CurrentPosition { get { return m_CurrentPosition; } set { Pause(); SetPositionCore(value); } }
        public long MinPosition { get { return m_MinPosition; } private set { if (m_MinPosition != value) { m_MinPosition = value; OnPropertyChanged("MinPosition"); } } }
        public long MaxPosition { get { return m_MaxPosition; } private set { if (m_MaxPosition != value) { m_MaxPosition = value; OnPropertyChanged("MaxPosition"); } } }

        public void StepBack()
        {
            // Reads the position and sets it one lower; from position 0 with a minimum of 0 the
            // request for -1 is dropped, though the player is still paused.
            CurrentPosition--;
        }

        public void StepForward()
        {
            // From the initial position -1 this moves to 0 and shows the first item.
            CurrentPosition++;
        }

        public void GotoStart()
        {
            CurrentPosition = MinPosition;
        }

        public void GotoEnd()
        {
            CurrentPosition = MaxPosition;
        }

        public void Run()
        {
            if (m_MediaPlayerState == MediaPlayerState.Running)
                return;
            // Nothing happens at the last position; with an empty list MaxPosition is -1 and the
            // initial position is also -1, so an empty slideshow never starts.
            if (CurrentPosition == MaxPosition)
                return;

            // Audio starts before the timer, and the first slide advance comes one DisplayDuration
            // later, not immediately.
            StartAudio();
            TriggerTimer();

            MediaPlayerState = MediaPlayerState.Running;
        }

        public void Pause()
        {
            // Only the timer is stopped; background music keeps playing, and the state becomes
            // Paused even if the player never ran.
            if (m_PlayTimer != null)
                m_PlayTimer.Stop();
            MediaPlayerState = MediaPlayerState.Paused;
        }

        public void Stop()
        {
            if (m_MediaPlayerState == MediaPlayerState.Stopped)
                return;
            // Fades out and releases the audio player, blocking for about a second, before the
            // timer is halted.
            StopAudio();
            if (m_PlayTimer != null)
                m_PlayTimer.Stop();
            MediaPlayerState = MediaPlayerState.Stopped;
        }

        public MediaPlayerState MediaPlayerState { get { return m_MediaPlayerState; } private set { if (m_MediaPlayerState != value) { m_MediaPlayerState = value; OnPropertyChanged("MediaPlayerState"); } } }

        /// <summary>
        /// Without an audio player the getter reports 0.5 and the setter does nothing, so
        /// StartAudio must assign the stored volume after it creates the player.
        /// </summary>
        public double Volume { get { if (m_AudioPlayer != null) return m_AudioPlayer.Volume; else return 0.5; } set { if (m_AudioPlayer != null && m_AudioPlayer.Volume != value) { m_AudioPlayer.Volume = value; OnPropertyChanged("Volume"); } } }

        /// <summary>
        /// With no audio player this reports muted and ignores writes, like Volume.
        /// </summary>
        public bool IsMuted { get { if (m_AudioPlayer != null) return m_AudioPlayer.IsMuted; else return true; } set { if (m_AudioPlayer != null && m_AudioPlayer.IsMuted != value) { m_AudioPlayer.IsMuted = value; OnPropertyChanged("IsMuted"); } } }

        public IVideoOutput VideoOutput
        { 
            get { return m_VideoOutput; }
            set
            {
                if (m_VideoOutput != value)
                {
                    if(m_VideoOutput != null) m_VideoOutput.MediaPlayer = null;
                    // Only a MediaPlayerWPFView is kept; any other IVideoOutput is stored as null.
                    // The old view's back-reference is cleared first, so that view no longer
                    // points at this player.
                    m_VideoOutput = value as MediaPlayerWPFView;
                    if (m_VideoOutput != null) m_VideoOutput.MediaPlayer = this;
                }
            }
        }

        public Type GetMediaPlayerVideoOutputType() { return typeof(MediaPlayerWPFView); }

        public IAudioOutput AudioOutput
        {
            // Music is played by an internal System.Windows.Media.MediaPlayer, so no audio output
            // can be attached.
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public Type GetMediaPlayerAudioOutputType() { throw new NotSupportedException(); }

        #endregion

        #region public events

        public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion


        #region private methods

        void OnSettingsChanged(object sender, PropertyChangedEventArgs e) 
        {
            // Any settings property change recopies all five settings, not just the one that
            // changed.
            UpdateSettings();
        }
        
        void UpdateSettings()
        {
            IMediaPlayerSlideShowSettings settings = PublicInterface.Get<IMediaPlayerSlideShowSettings>();
            if (settings != null)
            {
                DisplayDuration = settings.DisplayDuration;
                IsLooping = settings.IsLooping;
                IsNoImageUpscale = settings.IsNoImageUpscale;
                // Each assignment goes through its own setter, so only differing values notify.
                // IsPlayingMusic comes before MusicFolder: when both change, turning music on
                // scans the old folder, and the folder change then scans the new one.
                IsPlayingMusic = settings.IsPlayingMusic;
                MusicFolder = settings.MusicFolder;
            }
        }
        
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if(PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void TriggerTimer()
        {
            // The timer is created on the first Run and reused afterwards, so the Tick handler is
            // attached once; its ticks run on the dispatcher of the creating thread at Render
            // priority.
            if (m_PlayTimer == null)
            {
                m_PlayTimer = new DispatcherTimer(DispatcherPriority.Render);
                m_PlayTimer.Interval = DisplayDuration;
                m_PlayTimer.Tick += OnPlayTimerTick;
                m_PlayTimer.Start();
            }
            else
            {
                m_PlayTimer.Start();
            }
        }

        private void OnPlayTimerTick(object sender, EventArgs e)
        {
            // At the end, looping jumps back to MinPosition; otherwise Pause stops the timer while
            // music continues. Ticks call SetPositionCore directly, because the CurrentPosition
            // setter would pause on every advance.
            if(CurrentPosition == MaxPosition)
            {
                if(IsLooping)
                    SetPositionCore(MinPosition);
                else
                    Pause();
            }
            else
            {
                SetPositionCore(CurrentPosition + 1);
            }
        }

        private void SetPositionCore(long position)
        {
            // Out-of-range and repeated positions are dropped silently, with no notification,
            // capability change or image load.
            if (m_CurrentPosition != position && position >= MinPosition && position <= MaxPosition)
            {
                m_CurrentPosition = Math.Max(m_MinPosition, Math.Min(m_MaxPosition, position));
                UpdateCurrentMedia();
                // Backward flags are cleared at the first item and forward flags at the last; with
                // a single-item list Min and Max are both 0, so both pairs are cleared together.
                if (m_CurrentPosition == m_MinPosition)
                    ClearCurrentCaps(MediaPlayerCapabilities.SetPrevious | MediaPlayerCapabilities.StepBack);
                else
                    SetCurrentCaps(MediaPlayerCapabilities.SetPrevious | MediaPlayerCapabilities.StepBack);
                if (m_CurrentPosition == m_MaxPosition)
                    ClearCurrentCaps(MediaPlayerCapabilities.SetNext | MediaPlayerCapabilities.StepForward);
                else
                    SetCurrentCaps(MediaPlayerCapabilities.SetNext | MediaPlayerCapabilities.StepForward);
                OnPropertyChanged("CurrentPosition");
            }
        }

        private void UpdateCurrentMedia()
        {
            try
            {
                // Only a List<string> of image paths or URIs loads pictures; other IList sources
                // move the position without changing the view.
                List<string> l = m_Source as List<string>;
                if (l != null)
                {
                    string uri = l[(int)CurrentPosition];
                    // One load runs at a time. A position change during a load only marks
                    // m_NeedsUpdate, and WorkDone then loads whatever position is current. Rapid
                    // steps from 2 to 5 therefore load 2 and then 5, skipping 3 and 4.
                    if (m_BackgroundWorker == null)
                    {
                        m_NeedsUpdate = false;
                        m_BackgroundWorker = new BackgroundWorker();
                        m_BackgroundWorker.DoWork += DoWork;
                        m_BackgroundWorker.RunWorkerCompleted += WorkDone;
                        m_BackgroundWorker.RunWorkerAsync(uri);
                    }
                    else
                    {
                        m_NeedsUpdate = true;
                    }
                }
            }
            catch { }
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a worker thread. OnLoad caching decodes the whole image during EndInit so no
            // file stays open, and Freeze lets the bitmap be used on the UI thread in WorkDone;
            // load exceptions arrive there as e.Error.
            BitmapImage result = new BitmapImage();
            result.BeginInit();
            result.UriSource = new Uri((string)e.Argument);
            result.CreateOptions = BitmapCreateOptions.None;
            result.CacheOption = BitmapCacheOption.OnLoad;
            result.EndInit();
            result.Freeze();
            e.Result = result;
        }

        private void WorkDone(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed load leaves the shown image unchanged, but the worker is still cleared
            // below so that a pending update can run.
            BitmapImage image = e.Error == null ? e.Result as BitmapImage : null;
            if (image != null)
            {
                BraverenImage aimage = new BraverenImage();
                aimage.Source = image;
                aimage.Stretch = System.Windows.Media.Stretch.Uniform;
                // IsNoImageUpscale is read when the load completes: small images stay at native
                // size when it is set and are scaled to fit otherwise.
                aimage.StretchDirection = IsNoImageUpscale ? StretchDirection.DownOnly : StretchDirection.Both;
                aimage.IsDpiIndependent = true;
                aimage.VerticalAlignment = VerticalAlignment.Center;
                aimage.HorizontalAlignment = HorizontalAlignment.Center; 
                m_CurrentMedia = aimage;

                // The image is wrapped in a black-backed border, which becomes the transition
                // view's visible view when a view is attached.
                Border b = new Border();
                b.Background = System.Windows.Media.Brushes.Black;
                b.Child = aimage;
                if (m_VideoOutput != null)
                    m_VideoOutput.TransitionView.VisibleView = b;
            }
            // Clearing the worker before the retry lets UpdateCurrentMedia start a new load
            // instead of only setting the flag again.
            m_BackgroundWorker = null;
            if (m_NeedsUpdate)
                UpdateCurrentMedia();
        }

        private void SetAvailableCaps(MediaPlayerCapabilities caps)
        {
            // Flags are added by bitwise OR and removed by AND with the complement, leaving other
            // flags untouched; the property setters notify only when the combined value differs.
            AvailableCapabilities |= caps;
        }

        private void SetCurrentCaps(MediaPlayerCapabilities caps)
        {
            CurrentCapabilities |= caps;
        }

        private void ClearCurrentCaps(MediaPlayerCapabilities caps)
        {
            CurrentCapabilities &= ~caps;
        }

        private void ClearCurrentCaps()
        {
            CurrentCapabilities = MediaPlayerCapabilities.None;
        }

        private void StartAudio()
        {
            // Music starts only when enabled and no player exists, so resuming after Pause keeps
            // the current track playing.
            if (!IsPlayingMusic)
                return;
            if (m_AudioPlayer == null)
            {
                m_AudioPlayer = new System.Windows.Media.MediaPlayer();
                m_AudioPlayer.MediaEnded += OnAudioPlayerMediaEnded;
                m_AudioPlayer.MediaFailed += OnAudioPlayerMediaFailed;
                // Volume and mute are restored only after the player exists, because their setters
                // ignore writes without one. The stored volume is parsed with the invariant
                // culture, matching how StopAudio writes it, and defaults to 0.5.
                ISettings s = PublicInterface.Get<ISettings>();
                if (s != null)
                {
                    Volume = double.Parse(s.ReadSettingString("MediaPlayerWPF", "Volume", "0.5"), CultureInfo.InvariantCulture);
                    IsMuted = s.ReadSettingBool("MediaPlayerWPF", "IsMuted", false);
                }
                PlayNextAudio();
            }
        }

        private void StopAudio()
        {
            if (m_AudioPlayer != null)
            {
                ISettings s = PublicInterface.Get<ISettings>();
                if (s != null)
                {
                    // Settings are saved before the fade, so the stored volume is the level in use
                    // rather than the faded zero.
                    s.WriteSettingString("MediaPlayerWPF", "Volume", Volume.ToString(CultureInfo.InvariantCulture));
                    s.WriteSettingBool("MediaPlayerWPF", "IsMuted", IsMuted);
                }
                if (!IsMuted)
                {
                    // The fade takes 11 steps, 0 through 10, each sleeping 100 ms on the calling
                    // thread: a volume of 0.5 goes 0.5, 0.45 … 0 in about 1.1 seconds. Muted audio
                    // stops at once.
                    const int steps = 10;
                    const int msdelay = 1000;
                    double vol = m_AudioPlayer.Volume;
                    for (int i = 0; i <= steps; ++i)
                    {
                        m_AudioPlayer.Volume = vol * (1.0 - ((double)i / steps));
                        System.Threading.Thread.Sleep(msdelay / steps);
                    }
                }
                m_AudioPlayer.Stop();
                // Dropping the player means the next StartAudio builds a new one, restores the
                // saved settings and continues the rotation, since m_AudioIndex is kept.
                m_AudioPlayer = null;
            }
        }

        private void OnAudioPlayerMediaEnded(object sender, EventArgs e)
        {
            // Finished and failed tracks both move on to the next file, so an unplayable file is
            // skipped.
            PlayNextAudio();
        }

        private void OnAudioPlayerMediaFailed(object sender, System.Windows.Media.ExceptionEventArgs e)
        {
            PlayNextAudio();
        }

        private void PlayNextAudio()
        {
            string file = NextAudioFile;
            // If there are no files or the next path no longer exists, nothing is opened and the
            // chain of MediaEnded callbacks ends.
            if (!String.IsNullOrEmpty(file) && File.Exists(file))
            {
                m_AudioPlayer.Stop();
                m_AudioPlayer.Open(new Uri(file));
                m_AudioPlayer.Play();
            }
        }

        private void UpdateAudioFiles()
        {
            // The list is reset before scanning; if the folder is null, missing or unreadable, the
            // swallowed exception leaves it empty with index -1 and no music plays.
            m_AudioIndex = -1;
            m_AudioFiles.Clear();
            IMediaPlayerSlideShowSettings settings = PublicInterface.Get<IMediaPlayerSlideShowSettings>();
            if (settings != null)
            {
                try
                {
                    DirectoryInfo di = new DirectoryInfo(m_MusicFolder);
                    foreach (FileInfo fi in di.GetFiles("*.mp3"))
                        m_AudioFiles.Add(fi.FullName);
                    foreach (FileInfo fi in di.GetFiles("*.wma"))
                        m_AudioFiles.Add(fi.FullName);
                    foreach (FileInfo fi in di.GetFiles("*.wav"))
                        m_AudioFiles.Add(fi.FullName);
                    // MP3, WMA and WAV files are merged and sorted by full path, so the rotation
                    // ignores file type.
                    m_AudioFiles.Sort();
                    m_AudioIndex = 0;
                }
                catch { }
            }
        }

        private string NextAudioFile
        {
            get
            {
                if(m_AudioFiles.Count == 0) return null;
                // The index moves before it is read and wraps to 0 past the end: with three files
                // and index 2, the next call returns the first file.
                m_AudioIndex++;
                if(m_AudioIndex >= m_AudioFiles.Count) m_AudioIndex = 0;
                return m_AudioFiles[m_AudioIndex];
            }
        }
	    #endregion

	    #region fields

        /// <summary>
        /// -1 means no item has been selected yet; the first timer tick or StepForward moves it to
        /// 0.
        /// </summary>
        private long m_CurrentPosition = -1;
        /// <summary>
        /// Default of four seconds per image, used until a settings object supplies another value.
        /// </summary>
        private TimeSpan m_DisplayDuration = TimeSpan.FromSeconds(4);
        private TimeSpan m_TransitionDuration = TimeSpan.FromMilliseconds(500);
        private int m_AudioIndex = -1;
        private List<string> m_AudioFiles = new List<string>();

        private object m_Source;
        private MediaPlayerWPFView m_VideoOutput;

        private object m_CurrentMedia;
        
        private long m_MinPosition;
        private long m_MaxPosition;

        private MediaPlayerCapabilities m_AvailableCaps;
        private MediaPlayerCapabilities m_CurrentCaps;

        private MediaPlayerState m_MediaPlayerState;

        private DispatcherTimer m_PlayTimer;
        private BackgroundWorker m_BackgroundWorker;
        /// <summary>
        /// Set when a position change arrives while an image is still loading.
        /// </summary>
        private bool m_NeedsUpdate;

        private System.Windows.Media.MediaPlayer m_AudioPlayer;

        private bool m_IsLooping;
        private bool m_IsPlayingMusic;
        private bool m_IsNoImageUpscale;

        private string m_MusicFolder;

        #endregion

        #region lifetime management

        public MediaPlayerWPF()
        {
            IMediaPlayerSlideShowSettings settings = PublicInterface.Get<IMediaPlayerSlideShowSettings>();
            if (settings != null)
            {
                // Subscribes before copying the current values, so later edits to the settings are
                // followed.
                settings.PropertyChanged += OnSettingsChanged;
                UpdateSettings();
            }
            // All capabilities are advertised as available, while CurrentCapabilities tracks what
            // applies to the present source and position.
            SetAvailableCaps(MediaPlayerCapabilities.All);
        }

        #endregion
    }
}
