/*
 * Shows watch-folder asset processing as a passive background job: each ProcessingAsset event from
 * a watcher named "watchfolders" opens the job if needed, sets its progress text and raises an
 * activity counter. A repeating timer then ends the job once a tick sees no new activity and no
 * asset in progress.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetWatcherService;
using System.Threading;

namespace Braveren.RenroTia.Desktop
{
    public class WatcherActivityDisplay
    {
        private IBackgroundJobDisplay _bgDisplay;
        private IAssetWatcherService _watcherService;

        private int _displayJobId;
        private Timer _timer;
        private bool _isJobRunning;
        /// <summary>
        /// Compared with _lastTickActivityCounter on each tick to detect a quiet period.
        /// </summary>
        private int _activityCounter;
        private int _lastTickActivityCounter;
        /// <summary>
        /// Stays true from a ProcessingAsset event until any other activity arrives, and keeps the
        /// job from ending meanwhile.
        /// </summary>
        private bool _isProcessingAsset;

        private const int _inactivityEndJobDelayMs = 3000;
        
        public WatcherActivityDisplay(IBackgroundJobDisplay bgDisplay, IAssetWatcherService watcherService)
        {
            _bgDisplay = bgDisplay;
            watcherService.WatcherActivity += OnWatcherActivity;
            _watcherService = watcherService;
        }

        public void Shutdown()
        {
            _watcherService.WatcherActivity -= OnWatcherActivity;
        }

        private void OnWatcherActivity(object sender, AssetWatcherActivityEventArgs e)
        {
            switch (e.Activity)
            {
                case AssetWatcherActivity.ProcessingAsset:
                    _isProcessingAsset = true;
                    break;
                // Other activity kinds only clear the processing flag and never touch the job.
                default:
                    _isProcessingAsset = false;
                    return;
            }

            string jobLabel = StringTranslator.GetString("Desktop.Watcher");
            IFolderWatcher folderwatcher = e.Source as IFolderWatcher;
            if (folderwatcher != null && folderwatcher.Name == "watchfolders")
            {
                jobLabel = StringTranslator.GetString("Desktop.WatchFolder");

                // Only the first event of a burst starts a job; later events reuse _displayJobId.
                if(! _isJobRunning)
                {
                    _displayJobId = _bgDisplay.StartBackgroundJob(jobLabel, "watchers", BackgroundJobOptions.Passive);
                    _isJobRunning = true;
                }
                _bgDisplay.SetProgressText(_displayJobId, e.AssetDescription);

                _activityCounter++;
                StartBackgroundJobTimer();
            }
        }

        private void StartBackgroundJobTimer()
        {
            // The timer is created once per job, so later events raise the counter instead of
            // resetting the delay.
            if(_timer == null)
            {
                _timer = new Timer(OnBackgroundTimerTick, null, WatcherActivityDisplay._inactivityEndJobDelayMs, WatcherActivityDisplay._inactivityEndJobDelayMs);
                _lastTickActivityCounter = 0;
            }

        }

        private void OnBackgroundTimerTick(object sender)
        {
            // Example: an event at 0 s gives counter 1; the tick at 3 s sees 1 against 0 and
            // records 1; the tick at 6 s finds them equal and ends the job if no asset is
            // processing.
            if (_timer != null && _activityCounter == _lastTickActivityCounter)
            {
                if(!_isProcessingAsset)
                {
                    _isJobRunning = false;
                    _timer.Dispose();
                    _timer = null;
                    _bgDisplay.EndBackgroundJob(_displayJobId, null);
                }
            }
            else
            {
                _lastTickActivityCounter = _activityCounter;
            }
        }
    }
}
