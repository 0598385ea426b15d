/*
 * Shows FatalError and Error entries from the error handler as removable background jobs. A repeat
 * of an entry with the same type, text and caption does not start a new job; it bumps that job's
 * count instead. Non-fatal errors end their job after 5 seconds, while fatal ones stay until the
 * job is ended elsewhere. When a job ends, its entry is forgotten, so the same error later starts
 * a fresh job.
 */
using System;
using System.Windows.Threading;
using System.Collections.Generic;
using Braveren.RenroTia.Api;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.Desktop
{
    class ErrorEntryJob
    {
        public ErrorEntry ErrorEntry { get; set; }
        public int JobId { get; set; }
        /// <summary>
        /// Number of identical entries folded into this job, starting at 1.
        /// </summary>
        public int Count { get; set; }
    }

    public class ErrorLogDisplay
    {
        IBackgroundJobDisplay _bgDisplay;
        IErrorHandler _errorHandler;
        Dispatcher _dispatcher;

        /// <summary>
        /// Static, so the job keys "errorlog0", "errorlog1", … stay unique across every instance.
        /// </summary>
        static int _errorEntryIndex = 0;
        /// <summary>
        /// One entry per live error job; entries are removed only when the job display reports the
        /// job ended.
        /// </summary>
        List<ErrorEntryJob> _currentErrorJobs = new List<ErrorEntryJob>();

        public ErrorLogDisplay(IBackgroundJobDisplay bgDisplay, Dispatcher dispatcher)
        {
            _bgDisplay = bgDisplay;
            _errorHandler = PublicInterface.Get<Braveren.AppFramework.IErrorHandler>();

            _errorHandler.ErrorEntryAdded += OnErrorEntryAdded;
            _bgDisplay.JobEnded += OnJobEnded;

            _dispatcher = dispatcher;
        }

        public void Shutdown()
        {
            _errorHandler.ErrorEntryAdded -= OnErrorEntryAdded;
            _bgDisplay.JobEnded -= OnJobEnded;
        }

        void OnErrorEntryAdded(object sender, ErrorHandlerEventArgs e)
        {
            // Entries of other types are ignored and never shown.
            if (e.Entry.errorType != ErrorType.FatalError && e.Entry.errorType != ErrorType.Error)
            {
                return;
            }

            foreach (ErrorEntryJob errorJob in _currentErrorJobs)
            {
                // A match needs the same type, text and caption. For example, a third "Disk full"
                // error updates the text to "Disk full (3)".
                if (errorJob.ErrorEntry.errorType == e.Entry.errorType && errorJob.ErrorEntry.errorText == e.Entry.errorText && errorJob.ErrorEntry.caption == e.Entry.caption)
                {
                    errorJob.Count++;
                    _bgDisplay.SetProgressText(errorJob.JobId, string.Format("{0} ({1})", e.Entry.errorText, errorJob.Count));
                    return;
                }
            }

            string caption = e.Entry.caption;
            if (string.IsNullOrEmpty(caption))
            {
                // An empty caption falls back to a translated default.
                caption = Braveren.AppFramework.WPF.StringTranslator.GetString("Desktop.ErrorLogDisplay.Caption");
            }

            BackgroundJobOptions jobOptions = BackgroundJobOptions.UserCanRemove;
            if (e.Entry.errorType == ErrorType.FatalError)
            {
                // FatalError is shown with the Error style; a plain Error is shown with the
                // Warning style.
                jobOptions |= BackgroundJobOptions.Error;
            }
            else
            {
                jobOptions |= BackgroundJobOptions.Warning;
            }

            int jobId = _bgDisplay.StartBackgroundJob(caption, string.Format("errorlog{0}", _errorEntryIndex), jobOptions);
            _bgDisplay.SetProgressText(jobId, e.Entry.errorText);
            _currentErrorJobs.Add(new ErrorEntryJob() { ErrorEntry = e.Entry, JobId = jobId, Count = 1 });

            if (e.Entry.errorType == ErrorType.Error)
            {
                // The timer runs on the given dispatcher, stops itself after the first tick and
                // ends the job; the ended event then removes the entry from the list.
                DispatcherTimer timer = new DispatcherTimer(TimeSpan.FromSeconds(5), DispatcherPriority.Normal, (object x, EventArgs y) =>
                {
                    ((DispatcherTimer)x).Stop();
                    _bgDisplay.EndBackgroundJob(jobId, "");
                }, _dispatcher);
                timer.Start();
            }

            _errorEntryIndex++;
        }

        void OnJobEnded(object sender, Api.BackgroundJobEndedEventArgs e)
        {
            // Removes every entry tied to the ended job, whatever ended it, so a later identical
            // error is not folded into a dead job.
            _currentErrorJobs.RemoveAll((ErrorEntryJob errorJob) => { return errorJob.JobId == e.JobId; });
        }
    }
}
