using System.Threading;
using System.Timers;
using System.Diagnostics;

namespace Braveren.CloudManager
{
    /// <summary>
    /// Runs queued transfer jobs one at a time on a background thread until Stop clears Processing.
    /// </summary>
    class FileTransferJobProcessor
    {
        public bool Processing { get; set; }

        #region Private Members
        private ManualResetEvent _processEvent;

        /// <summary>
        /// The thread to run Job processing on.
        /// </summary>
        private Thread _jobProcessThread;
        
        /// <summary>
        /// Reference to the currently active job.
        /// </summary>
        private FileTransferJob _activeJob;
        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        public FileTransferJobProcessor()
        {
            Processing = true;
            _processEvent = new ManualResetEvent(false);
            _activeJob = FileTransferJob.NoJob;
        }

        #region Public Interface
        /// <summary>
        /// Starts file transfer job pump service.
        /// </summary>
        /// <returns></returns>
        public bool Start()
        {
            System.Diagnostics.Trace.WriteLine("Start FileTransferJobProcessor");

            _jobProcessThread = new Thread(JobProcessor);
            // As a background thread it does not keep the process alive at shutdown.
            _jobProcessThread.IsBackground = true;
            _jobProcessThread.Name = "GardaTo Job Processing Thread";
            _jobProcessThread.Start();

            // Give thread a chance to startup
            Thread.Sleep(1000);

            return true;
        }
       
        /// <summary>
        /// Stops the job processing service.
        /// </summary>
        public void Stop()
        {
            System.Diagnostics.Trace.WriteLine("Stop FileTransferJobProcessor");

            Processing = false;

            // Remove any pending jobs from the queue
            FileTransferJobManager.ClearPendingJobs();

            // Cancel the active job, if there is one.
            if (_activeJob != FileTransferJob.NoJob)
            {
                // The lock is taken on the job object itself, and the processing thread locks the
                // same object while swapping _activeJob.
                lock (_activeJob)
                {
                    _activeJob.Cancel();
                }
            }

            // On the off chance our thread is currently waiting on 
            // a job to process, wake it up.  This will allow it the
            // opportunity to break out of its processing loop as
            // Processing is false.
            Wakeup();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Job processing thread entry point.
        /// Processes queued jobs.
        /// </summary>
        private void JobProcessor()
        {
            while (Processing)
            {
                // Pausing?
                // The reset comes before the count check, so a Wakeup issued after the check
                // leaves the event signalled and the wait returns at once.
                _processEvent.Reset();
                if (FileTransferJobManager.PendingJobCount == 0 && Processing)
                {
                    _processEvent.WaitOne();
                }

                // Checked again after waking, because Stop signals the event only to let the loop
                // exit.
                if (Processing)
                {
                    // Get a job object off the queue to fire off for transfer
                    lock (_activeJob)
                    {
                        _activeJob = FileTransferJobManager.GetNextPendingJob();
                    }

                    // Execute runs outside the lock so Stop can lock the same job and cancel it
                    // while the transfer is running.
                    _activeJob.Execute();

                    lock (_activeJob)
                    {
                        _activeJob = FileTransferJob.NoJob;
                    }
                }
            }
        }
        #endregion

        internal void Wakeup()
        {
            if (_processEvent != null)
            {
                _processEvent.Set();
            }
        }

    }
}
