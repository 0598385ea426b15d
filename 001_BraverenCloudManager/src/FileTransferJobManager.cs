/*
 * Static registry of transfer jobs keyed by JobId, plus a priority queue of jobs waiting to run.
 * AddJob registers a job. ActivateJob queues it only while it is Ready and marks it Pending.
 * GetNextPendingJob or RemovePendingJob takes it off again, and RemovePendingJob returns it to
 * Ready. DeactivateJob cancels the job, unregisters it, releases its service token and marks it
 * Inactive. Only the pending queue is guarded by _jobQueueLock.
 */
using System;
using System.Collections.Generic;

namespace Braveren.CloudManager
{
    class FileTransferJobManager
    {
        private static Dictionary<Guid, FileTransferJob> _jobList = new Dictionary<Guid, FileTransferJob>();
        private static PriorityQueue _pendingJobQueue = new PriorityQueue();
        private static object _jobQueueLock = new object();

        public static uint PendingJobCount
        {
            get
            {
                uint count;

                lock ( _jobQueueLock )
                {
                    count = _pendingJobQueue.Count;
                }

                return count;
            }
        }

        public static uint TotalJobCount
        {
            get
            {
                // Counts every registered job, queued or not.
                return (uint)_jobList.Count;
            }
        }

        public static bool AddJob( FileTransferJob job )
        {
            // NoJob is the sentinel GetJob returns, so it is refused rather than registered.
            if ( job == FileTransferJob.NoJob )
                return false;

            try
            {
                // Dictionary.Add throws on a duplicate JobId. That is logged and reported as
                // false, and the first job stays registered.
                _jobList.Add( job.JobId, job );
            }
            catch (Exception e)
            {
                string msg = String.Format("AddJob {0} : Exception : {1}", job.JobId.ToString(), e.Message);
                System.Diagnostics.Trace.WriteLine(msg, "FileTransferJobManager");
                return false;
            }

            return true;
        }

        public static bool RemoveJob( Guid jobId )
        {
            return _jobList.Remove( jobId );
        }

        public static FileTransferJob GetJob( Guid jobId )
        {
            if ( _jobList.ContainsKey( jobId ) )
            {
                return _jobList[jobId];
            }

            // Unknown ids return the NoJob sentinel, not null.
            return FileTransferJob.NoJob;
        }

        public static void ClearAll()
        {
            // The queue is cleared first, and this resets every registered job to Ready before the
            // registry itself is emptied.
            ClearPendingJobs();
            _jobList.Clear();
        }

        public static bool ActivateJob( FileTransferJob job )
        {
            // The job must be registered under its own id and be Ready. A job already Pending or
            // Transferring is not queued twice.
            if ( _jobList.ContainsKey( job.JobId ) )
            {
                if ( job.JobStatus == FileTransferStatus.Ready )
                {
                    lock ( _jobQueueLock )
                    {
                        _pendingJobQueue.Enqueue( job, job.Priority );
                    }
                    job.JobStatus = FileTransferStatus.Pending;

                    return true;
                }
            }
            return false;
        }

        public static bool CancelActiveJob( Guid jobId )
        {
            if ( _jobList.ContainsKey( jobId ) )
            {
                return _jobList[jobId].Cancel();
            }

            return false;
        }

        public static bool RemovePendingJob( FileTransferJob job )
        {
            bool result;
            lock ( _jobQueueLock )
            {
                result = _pendingJobQueue.Remove( job );
            }
            // Status goes back to Ready only if the job was actually in the queue.
            if ( result )
            {
                job.JobStatus = FileTransferStatus.Ready;
            }

            return result;
        }

        public static FileTransferJob GetNextPendingJob()
        {
            FileTransferJob job;
            lock ( _jobQueueLock )
            {
                job = _pendingJobQueue.Dequeue();
            }
            return job;
        }

        public static void ClearPendingJobs()
        {
            lock ( _jobQueueLock )
            {
                _pendingJobQueue.ClearAll();
            }
            // Every registered job is set to Ready, whatever its current status, not only the ones
            // that were queued.
            foreach ( FileTransferJob job in _jobList.Values )
            {
                job.JobStatus = FileTransferStatus.Ready;
            }
        }

        public static bool DeactivateJob( Guid jobId )
        {
            if ( _jobList.ContainsKey( jobId ) )
            {
                // The job is fetched before RemoveJob, because after removal GetJob would return
                // NoJob. CancelActiveJob also looks the id up in the registry, so it must run
                // before the removal.
                FileTransferJob job = FileTransferJobManager.GetJob( jobId );
                CancelActiveJob( jobId );
                RemoveJob( jobId );
                ULWebServiceClient.ReleaseClientToken( jobId.ToString() );
                job.JobStatus = FileTransferStatus.Inactive;
                return true;
            }

            return false;
        }
    }
}
