/*
 * View model that wraps at most one IMediaPlayer at a time and exposes its state, transport
 * operations and WPF commands for binding. Assigning Source drives the player's lifetime: the
 * current player is kept when it accepts the new source, otherwise it is destroyed. A replacement
 * is then obtained from the IMediaPlayerFactory published through PublicInterface, along with a
 * newly created video output element exposed as VideoView. Property changes raised by the player
 * are re-raised here under the same names, and capability or state changes also refresh the
 * affected commands. While no player exists, queries return neutral defaults and operations do
 * nothing.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using Braveren.AppFramework;
using ICommand = System.Windows.Input.ICommand;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    public class MediaPlayerModel : Model, IMediaPlayerModel
    {
        /// <summary>
        /// Each command pairs an execute callback with a CanExecute predicate. Most predicates test
        /// the player's current capability flags, so those commands stay disabled until a player
        /// reports the matching flag.
        /// </summary>
        public MediaPlayerModel()
        {
            // Create our model commands and give them callbacks
            m_CmdTogglePlay = new ModelCommand(new ModelCommandExecute(ExecuteTogglePlay), new ModelCommandCanExecute(CanExecuteTogglePlay));
            m_CmdPlay = new ModelCommand(new ModelCommandExecute(ExecutePlay), new ModelCommandCanExecute(CanExecutePlay));
            m_CmdStop = new ModelCommand(new ModelCommandExecute(ExecuteStop), new ModelCommandCanExecute(CanExecuteStop));
            m_CmdGotoStart = new ModelCommand(new ModelCommandExecute(ExecuteGotoStart), new ModelCommandCanExecute(CanExecuteGotoStart));
            m_CmdGotoEnd = new ModelCommand(new ModelCommandExecute(ExecuteGotoEnd), new ModelCommandCanExecute(CanExecuteGotoEnd));
            m_CmdStepForward = new ModelCommand(new ModelCommandExecute(ExecuteStepForward), new ModelCommandCanExecute(CanExecuteStepForward));
            m_CmdStepBack = new ModelCommand(new ModelCommandExecute(ExecuteStepBack), new ModelCommandCanExecute(CanExecuteStepBack));
            m_CmdToggleMute = new ModelCommand(new ModelCommandExecute(ExecuteToggleMute), new ModelCommandCanExecute(CanExecuteToggleMute));
            m_CmdClose = new ModelCommand(new ModelCommandExecute(ExecuteClose), new ModelCommandCanExecute(CanExecuteClose));
        }

        #region IMediaPlayerModel implementation
        public bool IsPlaying
        {
            // IsPlaying and IsPaused are derived from MediaPlayerState and are never raised by the
            // player under these names; OnMediaPlayerPropertyChanged raises them whenever the
            // player reports a state change.
            get { return m_MediaPlayer != null && m_MediaPlayer.MediaPlayerState == MediaPlayerState.Running; }
        }
        public bool IsPaused
        {
            get { return m_MediaPlayer != null && m_MediaPlayer.MediaPlayerState == MediaPlayerState.Paused; }
        }
        public UIElement VideoView
        {
            get { return m_VideoView; }
            set 
            {
                // Notification fires only for a different reference; assigning the same element
                // again is silent.
                if ( m_VideoView != value )
                {
                    m_VideoView = value;
                    OnPropertyChanged( "VideoView" );
                }
            }
        }
        public MediaPlayerCapabilities AvailableCapabilities
        {
            get { return m_MediaPlayer != null ? m_MediaPlayer.AvailableCapabilities : MediaPlayerCapabilities.None; }
        }
        public MediaPlayerCapabilities CurrentCapabilities
        {
            get { return m_MediaPlayer != null ? m_MediaPlayer.CurrentCapabilities : MediaPlayerCapabilities.None; }
        }
        public object Source
        {
            get { return m_Source; }
            set 
            {
                // Example: with a player showing list A, assigning list B keeps that player if it
                // accepts B and just hands B on. Assigning null, or a source the player rejects,
                // destroys it, and for a non-null source the check below then creates a
                // replacement. Assigning the same reference again does nothing, because object !=
                // compares references.
                if ( m_Source != value )
                {
                    m_Source = value;

                    // Change of source. Do we already have a media player instance?
                    if ( m_MediaPlayer != null )
                    {
                        // Check if we can handle the new content
                        if ( m_Source != null && m_MediaPlayer.CanHandleSource(m_Source) )
                        {
                            m_MediaPlayer.Source = m_Source;
                        }
                        else
                        {
                            DestroyMediaPlayer();
                        }
                    }
                    // This also covers the first assignment, when no player exists yet. If the
                    // factory finds no suitable player, m_MediaPlayer stays null and the model
                    // keeps reporting its defaults.
                    if ( m_Source != null && m_MediaPlayer == null )
                    {
                        CreateMediaPlayer();
                    }
                }
            }
        }
        /// <summary>
        /// Only the current player instance is asked, so this is false while no player exists, even
        /// for sources the factory could handle.
        /// </summary>
        public bool CanHandleSource( object source )
        {
            return m_MediaPlayer != null && m_MediaPlayer.CanHandleSource(source);
        }
        public long CurrentPosition
        {
            get { return m_MediaPlayer != null ? m_MediaPlayer.CurrentPosition : 0; }
            set { if (m_MediaPlayer != null) m_MediaPlayer.CurrentPosition = value; }
        }
        public long MinPosition
        {
            get { return m_MediaPlayer != null ? m_MediaPlayer.MinPosition : 0; }
        }
        public long MaxPosition
        {
            get { return m_MediaPlayer != null ? m_MediaPlayer.MaxPosition : 0; }
        }
        public void StepBack()
        {
            if (m_MediaPlayer != null)
            {
                m_MediaPlayer.StepBack();
            }
        }
        public void StepForward()
        {
            if (m_MediaPlayer != null)
            {
                m_MediaPlayer.StepForward();
            }
        }
        public void GotoStart()
        {
            if (m_MediaPlayer != null)
            {
                m_MediaPlayer.GotoStart();
            }
        }
        public void GotoEnd()
        {
            if (m_MediaPlayer != null)
            {
                m_MediaPlayer.GotoEnd();
            }
        }
        public void Run()
        {
            if (m_MediaPlayer != null)
            {
                m_MediaPlayer.Run();
            }
        }
        public void Pause()
        {
            if (m_MediaPlayer != null)
            {
                m_MediaPlayer.Pause();
            }
        }
        public void Stop()
        {
            if (m_MediaPlayer != null)
            {
                m_MediaPlayer.Stop();
            }
        }
        public MediaPlayerState MediaPlayerState
        {
            get { return m_MediaPlayer != null ? m_MediaPlayer.MediaPlayerState : MediaPlayerState.Stopped; }
        }
        public double Volume
        {
            // Without a player the volume reads as 0.5, and writes are discarded.
            get { return m_MediaPlayer != null ? m_MediaPlayer.Volume : 0.5; }
            set { if (m_MediaPlayer != null) m_MediaPlayer.Volume = value; }
        }
        public bool IsMuted
        {
            get { return m_MediaPlayer != null ? m_MediaPlayer.IsMuted : false; }
            set { if (m_MediaPlayer != null) m_MediaPlayer.IsMuted = value; }
        }
        public TimeSpan DisplayDuration
        {
            get
            {
                // Display duration exists only on players that also implement IPhotoMediaPlayer;
                // for other players it reads as zero and writes are ignored.
                IPhotoMediaPlayer photo = m_MediaPlayer as IPhotoMediaPlayer;
                return photo != null ? photo.DisplayDuration : TimeSpan.Zero;
            }
            set
            {
                IPhotoMediaPlayer photo = m_MediaPlayer as IPhotoMediaPlayer;
                if (photo != null) photo.DisplayDuration = value;
            }
        }
        #endregion

        #region Model commands
        public ICommand CmdTogglePlay
        {
            get { return m_CmdTogglePlay; }
        }
        private bool CanExecuteTogglePlay( object param )
        {
            // Enabled whenever the CanPlay flag is set, whether or not the player is running,
            // since the same command both pauses and resumes.
            return HasCurrentCap( MediaPlayerCapabilities.CanPlay );
        }
        private void ExecuteTogglePlay( object param )
        {
            // Any state other than Running, including Paused and Stopped, leads to Run.
            if ( m_MediaPlayer.MediaPlayerState == MediaPlayerState.Running )
            {
                m_MediaPlayer.Pause();
            }
            else
            {
                m_MediaPlayer.Run();
            }
        }
        public ICommand CmdPlay
        {
            get { return m_CmdPlay; }
        }
        private bool CanExecutePlay( object param )
        {
            return HasCurrentCap( MediaPlayerCapabilities.CanPlay );
        }
        private void ExecutePlay( object param )
        {
            Run();
        }
        public ICommand CmdStop
        {
            get { return m_CmdStop; }
        }
        private bool CanExecuteStop( object param )
        {
            // Stop is offered only while the state is Running, so a paused player cannot be
            // stopped through this command. CmdStop is requeried on every MediaPlayerState change.
            return IsPlaying;
        }
        private void ExecuteStop( object param )
        {
            Stop();
        }
        public ICommand CmdGotoStart
        {
            get { return m_CmdGotoStart; }
        }
        private bool CanExecuteGotoStart( object param )
        {
            return HasCurrentCap( MediaPlayerCapabilities.CanGotoStart );
        }
        private void ExecuteGotoStart( object param )
        {
            GotoStart();
        }
        public ICommand CmdGotoEnd
        {
            get { return m_CmdGotoEnd; }
        }
        private bool CanExecuteGotoEnd( object param )
        {
            return HasCurrentCap( MediaPlayerCapabilities.CanGotoEnd );
        }
        private void ExecuteGotoEnd( object param )
        {
            GotoEnd();
        }
        public ICommand CmdStepForward
        {
            get { return m_CmdStepForward; }
        }
        private bool CanExecuteStepForward( object param )
        {
            return HasCurrentCap( MediaPlayerCapabilities.CanStepForward );
        }
        private void ExecuteStepForward( object param )
        {
            StepForward();
        }
        public ICommand CmdStepBack
        {
            get { return m_CmdStepBack; }
        }
        private bool CanExecuteStepBack( object param )
        {
            return HasCurrentCap( MediaPlayerCapabilities.CanStepBack );
        }
        private void ExecuteStepBack( object param )
        {
            StepBack();
        }
        public ICommand CmdToggleMute
        {
            get { return m_CmdToggleMute; }
        }
        private bool CanExecuteToggleMute( object param )
        {
            return HasCurrentCap( MediaPlayerCapabilities.HasVolume );
        }
        private void ExecuteToggleMute( object param )
        {
            m_MediaPlayer.IsMuted = !m_MediaPlayer.IsMuted;
        }
        public ICommand CmdClose
        {
            get { return m_CmdClose; }
        }
        private bool CanExecuteClose( object param )
        {
            // Available only when VideoView has been placed in a window; ExecuteClose closes that
            // same window.
            return VideoView != null && Window.GetWindow(VideoView) != null;
        }
        private void ExecuteClose( object param )
        {
            // Stop does nothing without a player. The hosting window is looked up again here
            // because VideoView may have left its window since CanExecuteClose ran, hence the
            // second null check.
            Stop();
            
            Window hock = Window.GetWindow(VideoView);
            if (hock != null)
            {
                hock.Close();
            }
        }
        #endregion

        #region Private methods
        private void CreateMediaPlayer()
        {
            // Any existing player is unsubscribed and stopped first, so at most one player feeds
            // events into this model.
            DestroyMediaPlayer();

            // The factory is fetched from the public interface registry. If nothing is published
            // there, no player is created and the model stays empty.
            IMediaPlayerFactory mediaPlayerFactory = PublicInterface.Get<IMediaPlayerFactory>();
            if (mediaPlayerFactory != null)
            {
                // Create media player
                m_MediaPlayer = mediaPlayerFactory.CreateMediaPlayerForSource(Source);
                if (m_MediaPlayer != null)
                {
                    // Initialize it
                    m_MediaPlayer.Source = Source;

                    // Create associated video output view and connect it to the player
                    // Create video view object. Warning: must implement IVideoOutput!
                    VideoView = Activator.CreateInstance(m_MediaPlayer.GetMediaPlayerVideoOutputType()) as UIElement;
                    // The element created from the player's output type becomes both the bindable
                    // VideoView and the player's output. Each as-cast yields null if that element
                    // is not a UIElement or not an IVideoOutput.
                    m_MediaPlayer.VideoOutput = VideoView as IVideoOutput;

                    // Attach to the media player events
                    m_MediaPlayer.PropertyChanged += new PropertyChangedEventHandler(OnMediaPlayerPropertyChanged);
                }
            }
        }
        /// <summary>
        /// Forwarding is by name. For example, a change the player raises as CurrentPosition
        /// refreshes bindings to this model's CurrentPosition.
        /// </summary>
        private void OnMediaPlayerPropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            // Raise the corresponding property change on this model
            OnPropertyChanged( e.PropertyName );

            // Fire command checks on changes
            if ( e.PropertyName == "CurrentCapabilities" )
            {
                // These seven commands are the ones whose CanExecute tests capability flags.
                // CmdStop depends on state and CmdClose depends on the window, so neither is
                // requeried here.
                m_CmdTogglePlay.OnCanExecuteChanged();
                m_CmdPlay.OnCanExecuteChanged();
                m_CmdToggleMute.OnCanExecuteChanged();
                m_CmdStepBack.OnCanExecuteChanged();
                m_CmdStepForward.OnCanExecuteChanged();
                m_CmdGotoStart.OnCanExecuteChanged();
                m_CmdGotoEnd.OnCanExecuteChanged();
            }
            else if ( e.PropertyName == "MediaPlayerState" )
            {
                // Raise this property change also since custom logic uses it
                OnPropertyChanged( "IsPlaying" );
                OnPropertyChanged( "IsPaused" );
                // TogglePlay's branch choice and Stop's availability both depend on state, so both
                // commands are requeried.
                m_CmdTogglePlay.OnCanExecuteChanged();
                m_CmdStop.OnCanExecuteChanged();
            }
        }
        private void DestroyMediaPlayer()
        {
            // Destroy media player.
            if ( m_MediaPlayer != null )
            {
                // A new delegate instance still removes the earlier handler, because delegates
                // with the same target and method compare equal.
                m_MediaPlayer.PropertyChanged -= new PropertyChangedEventHandler(OnMediaPlayerPropertyChanged);
                // The player is stopped before the reference is released.
                m_MediaPlayer.Stop();
                m_MediaPlayer = null;
            }
        }
        private bool HasCurrentCap( MediaPlayerCapabilities cap )
        {
            // Every bit of cap must be set. For a combined mask such as CanStepForward |
            // CanStepBack, a player reporting only CanStepForward fails the test.
            return m_MediaPlayer != null && (m_MediaPlayer.CurrentCapabilities & cap) == cap;
        }
        #endregion

        #region Private vars
        /// <summary>
        /// The only player this model talks to; null means every query falls back to its default.
        /// </summary>
        private IMediaPlayer m_MediaPlayer;
        private object m_Source;
        private UIElement m_VideoView;
        private ModelCommand m_CmdTogglePlay;
        private ModelCommand m_CmdPlay;
        private ModelCommand m_CmdStop;
        private ModelCommand m_CmdGotoStart;
        private ModelCommand m_CmdGotoEnd;
        private ModelCommand m_CmdStepForward;
        private ModelCommand m_CmdStepBack;
        private ModelCommand m_CmdToggleMute;
        private ModelCommand m_CmdClose;
        #endregion
    }
}
