/*
 * Hosts the media player's full-screen view and turns keyboard, mouse and wheel input into calls
 * on the MediaPlayerModel held in DataContext. Escape goes to the model's close command, the wheel
 * steps through the media, and unloading stops playback. Mouse activity shows the transport
 * controls through the IsHidden flag of m_TransportControlHide and restarts a two-second
 * DispatcherTimer. The timer's tick hides the controls and the cursor again. So both disappear
 * after two idle seconds, unless the pointer rests over m_TransportControlHide.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    /// <summary>
    /// Interaction logic for MediaPlayerControl.xaml
    /// </summary>
    public partial class MediaPlayerControl : UserControlView
    {
        public MediaPlayerControl()
        {
            InitializeComponent();

            // Focusable must be set for Focus() in OnLoaded to succeed, which is what lets
            // OnKeyDown see the Escape key.
            this.Focusable = true;

            this.Loaded += new System.Windows.RoutedEventHandler( OnLoaded );
            this.Unloaded += new System.Windows.RoutedEventHandler( OnUnloaded );
        }

        #region IView implementation
        public override string Description
        {
            get { return "MediaPlayer Fullscreen View"; }
        }
        #endregion

        #region WPF event handlers
        private void OnLoaded( object sender, System.Windows.RoutedEventArgs e )
        {
            // Get the focus so we can receive key presses
            Focus();
        }
        private void OnUnloaded( object sender, System.Windows.RoutedEventArgs e )
        {
            // Stop playback
            MediaPlayerModel model = this.DataContext as MediaPlayerModel;
            // DataContext may be unset or hold another type; in that case there is nothing to
            // stop.
            if (model != null)
            {
                model.Stop();
            }
        }
        protected override void OnKeyDown( System.Windows.Input.KeyEventArgs e )
        {
            // Let's try to grab additional key presses
            if ( e.Key == Key.Escape )
            {
                MediaPlayerModel model = this.DataContext as MediaPlayerModel;
                if (model != null)
                {
                    model.CmdClose.Execute(null);
                }

                // Escape is marked handled even when no model is present, so it never reaches the
                // base handler or travels further.
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown( e );
            }
        }
        protected override void OnMouseEnter( System.Windows.Input.MouseEventArgs e )
        {
            base.OnMouseEnter( e );
            ShowTransportControl();
            TriggerHideTimer();
        }
        protected override void OnMouseLeave( System.Windows.Input.MouseEventArgs e )
        {
            base.OnMouseLeave( e );
      
            TriggerHideTimer();
        }
        protected override void OnMouseMove( System.Windows.Input.MouseEventArgs e )
        {
            base.OnMouseMove( e );

            // ShowTransportControl stops the timer first. The timer is started again only when the
            // pointer is outside m_TransportControlHide, so the controls stay up while the user is
            // over them and hide two seconds after the last movement anywhere else.
            ShowTransportControl();
            // If not over hide decorator start timer again
            if (!m_TransportControlHide.IsMouseOver)
            {
                TriggerHideTimer();
            }
        }
        protected override void OnMouseWheel( System.Windows.Input.MouseWheelEventArgs e )
        {
            base.OnMouseWheel( e );

            MediaPlayerModel model = this.DataContext as MediaPlayerModel;
            if (model != null)
            {
                // A positive delta (wheel rolled away from the user) steps forward; a negative
                // delta, and also a zero delta, steps back.
                if ( e.Delta > 0 )
                {
                    model.StepForward();
                }
                else
                {
                    model.StepBack();
                }
            }
        }
        #endregion

        #region Private methods

        private void TriggerHideTimer()
        {
            // The timer is created lazily on first use, at ApplicationIdle priority, so its tick
            // runs only once the dispatcher has no higher-priority work pending.
            if ( m_HideTimer == null )
            {
                m_HideTimer = new DispatcherTimer(DispatcherPriority.ApplicationIdle);
                m_HideTimer.Interval = TimeSpan.FromSeconds(2.0);
                m_HideTimer.Tick += OnHideTimerTick;
                m_HideTimer.Start();
            }
            else
            {
                m_HideTimer.Start();
            }
        }
        private void OnHideTimerTick(object sender, EventArgs e)
        {
            // Stopping inside the tick makes the timer one-shot; the next mouse event starts it
            // again.
            m_HideTimer.Stop();

            HideTransportControl();
        }

        private void ShowTransportControl()
        {
            if ( m_HideTimer != null )
            {
                m_HideTimer.Stop();
            }

            // Returning early leaves the cursor untouched when the controls are already visible.
            if ( !m_TransportControlHide.IsHidden )
            {
                return;
            }
            this.Cursor = Cursors.Arrow;
            m_TransportControlHide.IsHidden = false;
        }
        private void HideTransportControl()
        {
            if ( m_TransportControlHide.IsHidden )
            {
                return;
            }
            // The cursor is hidden together with the controls; ShowTransportControl puts the arrow
            // back.
            this.Cursor = Cursors.None;
            m_TransportControlHide.IsHidden = true;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Null until the first TriggerHideTimer call; ShowTransportControl checks for that before
        /// stopping it.
        /// </summary>
        private DispatcherTimer m_HideTimer;

        #endregion
    }
}
