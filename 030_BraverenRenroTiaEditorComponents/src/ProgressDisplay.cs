/*
 * Wraps the application's background job display to show one smart job with a progress bar and a
 * percentage. The service is looked up once in the constructor; if it is missing, the start,
 * progress and end calls do nothing. JobStarted opens the job and, when the job can be cancelled,
 * listens for cancel requests. Those requests are forwarded through JobCanceling and stop further
 * progress updates. JobEnded stops listening and closes the job. Calls should come in the order
 * JobStarted, ProgressChanged, JobEnded, because the later calls reuse the id returned at the
 * start.
 */
using System;

using Braveren.AppFramework;
using Braveren.LocalizationTools;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Smart
{
    public class ProgressDisplay
    {
        public ProgressDisplay()
        {
            _bgDisplay = PublicInterface.Get<IBackgroundJobDisplay>();
            _isReady = _bgDisplay != null;
        }

        public bool IsRunning
        {
            get { return _isRunning; }
        }

        public void JobStarted(bool canCancel)
        {
            if (_isReady)
            {
                BackgroundJobOptions backgroundJobOptions = GetBackgroundJobOptions(canCancel);
                // Only the most recent job id is kept, so starting again before JobEnded loses the
                // earlier id.
                _displayJobId = _bgDisplay.StartBackgroundJob(_smartProgressHeader, "smart", backgroundJobOptions);
                if (canCancel)
                    _bgDisplay.JobCanceling += OnJobCanceling;
                _isRunning = true;
            }
        }

        private BackgroundJobOptions GetBackgroundJobOptions(bool canCancel)
        {
            BackgroundJobOptions backgroundJobOptions = BackgroundJobOptions.None;
            if (canCancel)
                backgroundJobOptions = BackgroundJobOptions.ShowProgressBar | BackgroundJobOptions.ShowPercentage | BackgroundJobOptions.EnableCancel;
            else
                backgroundJobOptions = BackgroundJobOptions.ShowProgressBar | BackgroundJobOptions.ShowPercentage;
            return backgroundJobOptions;
        }

        public event EventHandler JobCanceling;

        private void OnJobCanceling(object sender, BackgroundJobCancelingEventArgs e)
        {
            if (JobCanceling != null)JobCanceling(sender, new EventArgs());
            // After a cancel, ProgressChanged ignores updates until the next JobStarted.
            _isRunning = false;
        }

        public void ProgressChanged(double percentageCompleted, string progressMessage)
        {
            // Updates are shown only while a job started here is running and has not been
            // cancelled.
            if (_isReady && _isRunning)
            {
                _bgDisplay.SetProgressText(_displayJobId, progressMessage);
                _bgDisplay.SetProgress(_displayJobId, percentageCompleted);
            }
        }

        public void JobEnded()
        {
            if (_isReady)
            {
                _bgDisplay.JobCanceling -= OnJobCanceling;
                _bgDisplay.EndBackgroundJob(_displayJobId);
                _isRunning = false;
            }
        }
        private readonly string _smartProgressHeader = LocalizationHelper.GetString(typeof(ProgressDisplay).Namespace + "._smartProgressHeader");
        private readonly IBackgroundJobDisplay _bgDisplay;

        private int _displayJobId;
        private readonly bool _isReady;

        private bool _isRunning;
    }
}
