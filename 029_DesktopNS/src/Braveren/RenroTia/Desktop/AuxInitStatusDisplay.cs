/*
 * Shows progress for media auxiliary initialization when the UI thread is too busy to paint it.
 * Each MediaAuxInitUpdate event records the latest update, and the first update of a run arms two
 * timers. One is a DispatcherTimer on the UI thread at 2000 ms; the other is a one-shot
 * thread-pool timer at 2500 ms. If the UI thread has not ticked by then, a separate STA thread
 * with its own dispatcher shows a BlockBoxWindow and gets later updates until 100 % or cancel.
 * Update handling is serialized by a lock, and all window work is posted to that second
 * dispatcher.
 */
using System;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;
using System.Windows.Threading;
using System.Threading;
using System.Windows;

namespace Braveren.RenroTia.Desktop
{
    public class AuxInitStatusDisplay
    {
        /// <summary>
        /// Job display used for the per-job progress text when _jobId holds a job.
        /// </summary>
        IBackgroundJobDisplay _bgDisplay;
        global::Braveren.TaltaNia.IMediaManager _mediaManager;
        IMediaImportTracker _importTracker;
        /// <summary>
        /// Ticks on the UI thread; a tick is the proof that the UI thread is still pumping
        /// messages.
        /// </summary>
        DispatcherTimer _triggerDisplayTimer;

        /// <summary>
        /// The message window lives on this thread, not the UI thread, so it can repaint while the
        /// UI thread is blocked.
        /// </summary>
        Thread _msgWindowThread;
        /// <summary>
        /// Set when the message thread starts and cleared when Dispatcher.Run returns; every window
        /// call must be posted through it.
        /// </summary>
        Dispatcher _msgDispatcher;
        /// <summary>
        /// Owned by the message thread; touch it only from code running on _msgDispatcher.
        /// </summary>
        DesktopNS.BlockBoxWindow _msgWindow;
        /// <summary>
        /// True from the moment the watch timer decides to show the window until CloseMsgWindow
        /// closes it; while true, updates go to the window instead of arming timers.
        /// </summary>
        bool _isShowingMsgWindow;

        int _jobId = -1;
        bool _isUpdateInProgress;
        /// <summary>
        /// Latest update seen; replayed into the window when the message thread starts, because
        /// that update may have arrived before the window existed.
        /// </summary>
        MediaAuxInitUpdateEventArgs _lastUpdateEventArgs;

        /// <summary>
        /// The watch timer fires 500 ms after this, so the UI timer has a 500 ms margin to prove
        /// the UI thread is responsive.
        /// </summary>
        const int MSG_DELAY_MS = 2000;
        /// <summary>
        /// Cleared when the timers are armed and set only by the UI-thread tick; the watch timer
        /// reads it from another thread.
        /// </summary>
        bool _isUiThreadResponsive;
        MediaAuxInitUpdateEventArgs _initialUpdateEventArgs;
        System.Threading.Timer _uiThreadWatchTimer;

        public AuxInitStatusDisplay(IBackgroundJobDisplay bgDisplay)
        {
            _bgDisplay = bgDisplay;

            // The subscription is made only when a media manager is registered; without one this
            // instance never receives updates.
            global::Braveren.TaltaNia.IMediaManager mediaManager = global::Braveren.AppFramework.PublicInterface.Get<global::Braveren.TaltaNia.IMediaManager>();
            if (mediaManager != null)
            {
                mediaManager.MediaAuxInitUpdate += OnAuxInitUpdate;
                _mediaManager = mediaManager;
            }

            _importTracker = global::Braveren.AppFramework.PublicInterface.Get<IMediaImportTracker>();

            // Created here on the constructing thread, so its ticks are raised on that thread's
            // dispatcher.
            _triggerDisplayTimer = new DispatcherTimer();
            _triggerDisplayTimer.Tick += OnTriggerDisplayTimerTick;
            _triggerDisplayTimer.Interval = TimeSpan.FromMilliseconds(MSG_DELAY_MS);
        }

        /// <summary>
        /// Detaches from the media manager and the timer, and asks the message thread to close its
        /// window.
        /// </summary>
        public void Shutdown()
        {
            if (_mediaManager != null)
            {
                _mediaManager.MediaAuxInitUpdate -= OnAuxInitUpdate;
            }
            if (_triggerDisplayTimer != null)
            {
                _triggerDisplayTimer.Tick -= OnTriggerDisplayTimerTick;
            }

            if (_msgWindow != null && _msgDispatcher != null)
            {
                // The window belongs to the message thread, so closing is posted there rather than
                // done on the caller's thread.
                _msgDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)CloseMsgWindow);
            }
        }

        /// <summary>
        /// A tick means the UI thread ran within the 2000 ms delay, so the watch timer will not
        /// open the message window.
        /// </summary>
        void OnTriggerDisplayTimerTick(object sender, EventArgs e)
        {
            _isUiThreadResponsive = true;

            if (!_isUpdateInProgress)
            {
                // nothing to do - probably the job is already completed or aborted
                return;
            }

            _triggerDisplayTimer.Stop();
        }

        /// <summary>
        /// Runs on a thread-pool thread 2500 ms after arming. It opens the window only if the UI
        /// thread never ticked, an update is still running and no window is showing yet.
        /// </summary>
        void OnUiThreadWatchTimerTick(object state)
        {
            if (!_isUiThreadResponsive && _isUpdateInProgress && !_isShowingMsgWindow)
            {
                _isShowingMsgWindow = true;
                // The UI-thread timer has nothing left to prove once the window is being shown.
                _triggerDisplayTimer.Stop();

                _msgWindowThread = new Thread(OnMsgWindowThreadStart);
                // WPF windows need a single-threaded apartment, and the UI culture is copied so
                // translated text matches the main UI.
                _msgWindowThread.SetApartmentState(ApartmentState.STA);
                _msgWindowThread.IsBackground = true;
                _msgWindowThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                _msgWindowThread.Start();
            }

            // Clearing the reference lets a later update arm a new watch.
            _uiThreadWatchTimer = null;
        }

        /// <summary>
        /// Runs on the message thread: it captures that thread's dispatcher, queues the last update
        /// so the window appears at once, then pumps messages until CloseMsgWindow shuts the
        /// dispatcher down.
        /// </summary>
        void OnMsgWindowThreadStart(object state)
        {
            _msgDispatcher = Dispatcher.CurrentDispatcher;

            if (_lastUpdateEventArgs != null)
            {
                // Update the window with the last update that came in before the message window was even created.
                _msgDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<MediaAuxInitUpdateEventArgs>((args) => { UpdateMsgWindow(args); }), _lastUpdateEventArgs);
            }

            Dispatcher.Run();
            // Reached only after InvokeShutdown; after this, HandleAuxInitUpdate stops posting to
            // the window.
            _msgDispatcher = null;
        }

        /// <summary>
        /// Runs on the message thread and creates the window on the first call, so the window is
        /// owned by that thread. Once an update reports 100 % or more, it closes itself.
        /// </summary>
        void UpdateMsgWindow(MediaAuxInitUpdateEventArgs e)
        {
            if (_msgWindow == null)
            {
                _msgWindow = new DesktopNS.BlockBoxWindow();
                _msgWindow.CanCancel = true;
                _msgWindow.Show();
            }

            _msgWindow.BlockBoxBar.Value = e.Percentage;
            _msgWindow.Title = e.Text;
            _msgWindow.Description = e.FileName;

            if (e.Percentage >= 100)
            {
                CloseMsgWindow();
            }
        }

        /// <summary>
        /// Closes the window if one is showing, then shuts down the message dispatcher so
        /// Dispatcher.Run returns and the message thread ends.
        /// </summary>
        void CloseMsgWindow()
        {
            if (_msgWindow != null && _isShowingMsgWindow)
            {
                _msgWindow.Close();
                _msgWindow = null;
                _isShowingMsgWindow = false;
            }

            if (_msgDispatcher != null)
            {
                _msgDispatcher.InvokeShutdown();
            }
        }

        void OnAuxInitUpdate(object sender, MediaAuxInitUpdateEventArgs e)
        {
            // while we can't get through the many layers bindings or rewrite the base BliBaseTypes sndAgent.Event must be .Synchronized for now (This is a hack..)
            lock (this)
            {
                HandleAuxInitUpdate(sender, e);
            }
        }

        /// <summary>
        /// Called under the lock. While the window is showing, it only forwards the update and
        /// checks for cancel; otherwise it arms the timers on the first update and clears the run
        /// state at 100 %.
        /// </summary>
        void HandleAuxInitUpdate(object sender, MediaAuxInitUpdateEventArgs e)
        {
            _isUpdateInProgress = true;
            _lastUpdateEventArgs = e;

            if (_isShowingMsgWindow)
            {
                if (_msgDispatcher != null)
                {
                    _msgDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<MediaAuxInitUpdateEventArgs>((args) => { UpdateMsgWindow(args); }), e);
                }

                if (_msgWindow != null && _msgWindow.IsCanceled)
                {
                    // The cancel is reported back through the event args of the update being
                    // handled.
                    e.Cancel = true;

                    if (_msgDispatcher != null)
                    {
                        _msgDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)CloseMsgWindow);
                    }
                }

                // At 100 % with the window showing, the timers and flags are not reset here;
                // UpdateMsgWindow closes the window instead.
                return;
            }

            if (_jobId >= 0)
            {
                _bgDisplay.SetProgress(_jobId, e.Percentage);
                _bgDisplay.SetProgressText(_jobId, e.FileName);
            }

            // Arms the timers once per run: a pending watch timer or a shown window blocks
            // re-arming.
            if (_jobId == -1 && !_isShowingMsgWindow && _uiThreadWatchTimer == null)
            {
                _initialUpdateEventArgs = e;
                _isUiThreadResponsive = false;

                _triggerDisplayTimer.Start();
                // One-shot timer: due at 2500 ms, with an infinite period.
                _uiThreadWatchTimer = new System.Threading.Timer(OnUiThreadWatchTimerTick, null, MSG_DELAY_MS + 500, System.Threading.Timeout.Infinite);
            }

            // End of the run: stopping both timers keeps the window from opening after the work is
            // done.
            if (e.Percentage >= 100)
            {
                if (_uiThreadWatchTimer != null)
                {
                    _uiThreadWatchTimer.Dispose();
                    _uiThreadWatchTimer = null;
                }

                _triggerDisplayTimer.Stop();
                _isUpdateInProgress = false;
                _lastUpdateEventArgs = null;

                if (_jobId >= 0)
                {
                    _bgDisplay.EndBackgroundJob(_jobId);
                    _jobId = -1;
                }
            }
        }
    }
}
