/*
 * Steps through a native job queue using a queue wrapper it owns, and keeps one job wrapper for
 * the current position. MoveNext and Reset free that job wrapper before moving the native cursor.
 * Current builds a new ULFileTransferJob from the job wrapper on every read, so the jobs it
 * returns hold their own blocks rather than the enumerator's. Teardown frees both the queue
 * wrapper (size 32) and any current job wrapper (size 16).
 */
namespace Braveren.ULServices
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class ULTransferJobEnumerator : IEnumerator<IULSFileTransferJob>
    {
        ~ULTransferJobEnumerator()
        {
            Dispose(false);
        }
        public virtual void Reset()
        {
            unsafe
            {
                // Freeing the current job first makes Current return null until the next
                // successful MoveNext.
                CULFileTransferJobWrapper* wrapper = _currentJob;
                if (wrapper != null)
                {
                    Module1.CULFileTransferJobWrapper___CULFileTransferJobWrapper(wrapper) ;
                    Module1.delete((void*)wrapper, 16ul);
                    _currentJob = null;
                }
                Module1.ULFileTransferJobQueueEnumerator__Reset(_jobQueueWrp) ;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Frees the previous job wrapper and wraps the queue's next job.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            unsafe
            {
                // The previous step's wrapper is freed before moving; jobs already returned by
                // Current are unaffected because each built its own block.
                CULFileTransferJobWrapper* previousJob = _currentJob;
                if (previousJob != null)
                {
                    Module1.CULFileTransferJobWrapper___CULFileTransferJobWrapper(previousJob) ;
                    Module1.delete((void*)previousJob, 16ul);
                    _currentJob = null;
                }
                // A null job marks the end: _currentJob then stays null and Current returns null.
                UnifiedLibrary.IULFileTransferJob* job = Module1.ULFileTransferJobQueueEnumerator__MoveNext(_jobQueueWrp) ;
                if (job != null)
                {
                    CULFileTransferJobWrapper* wrapper = (CULFileTransferJobWrapper*)Module1.@new(16ul) ;
                    // The job wrapper lives in a 16-sized block, the size used by the deletes in
                    // MoveNext, Reset and FinalizeReplacement.
                    _currentJob = Module1.CULFileTransferJobWrapper__CULFileTransferJobWrapper(wrapper, job) ;
                }
                GC.KeepAlive(this);
                return job != null;
            }
        }

        public virtual IULSFileTransferJob Current
        {
            get
            {
                return GetCurrent();
            }
        }
        object IEnumerator.Current
        {
            get
            {
                return GetCurrent();
            }
        }
        /// <summary>
        /// Takes ownership of the queue wrapper passed by ULFileTransferJobQueue.GetEnumerator and
        /// resets its cursor, so enumeration starts before the first job.
        /// </summary>
        internal unsafe ULTransferJobEnumerator(CULFileTransferJobQueueWrapper* jobQueueWrp)
        {
            _jobQueueWrp = jobQueueWrp;
            unsafe
            {
                Module1.ULFileTransferJobQueueEnumerator__Reset(jobQueueWrp) ;
            }
            _currentJob = null;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Returns null when there is no current job or when GetBindingValid returns false for it.
        /// Otherwise each call makes a distinct ULFileTransferJob, whose constructor also runs
        /// InitJobCache.
        /// </summary>
        private IULSFileTransferJob GetCurrent()
        {
            unsafe
            {
                CULFileTransferJobWrapper* currentJob ;
                IULSFileTransferJob job = null;
                currentJob = _currentJob;
                if (currentJob != null && Module1.CULFileTransferJobWrapper__GetBindingValid(currentJob))
                {
                    job = new ULFileTransferJob(_currentJob);
                }
                GC.KeepAlive(this);
                return job;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeReplacement();
            }
            else
            {
                FinalizeReplacement();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void DisposeReplacement()
        {
            FinalizeReplacement();
        }

        private void FinalizeReplacement()
        {
            unsafe
            {
                // Queue and job wrappers are checked and nulled separately, so a repeated teardown
                // finds both fields null and frees nothing.
                CULFileTransferJobQueueWrapper* wrapper = _jobQueueWrp;
                if (wrapper != null)
                {
                    Module1.CULFileTransferJobQueueWrapper___CULFileTransferJobQueueWrapper(wrapper) ;
                    Module1.delete((void*)wrapper, 32ul);
                    _jobQueueWrp = null;
                }
                CULFileTransferJobWrapper* jobWrapper = _currentJob;
                if (jobWrapper != null)
                {
                    Module1.CULFileTransferJobWrapper___CULFileTransferJobWrapper(jobWrapper) ;
                    Module1.delete((void*)jobWrapper, 16ul);
                    _currentJob = null;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Owned by this enumerator and freed with size 32 in FinalizeReplacement.
        /// </summary>
        private unsafe CULFileTransferJobQueueWrapper* _jobQueueWrp;
        /// <summary>
        /// Null before the first MoveNext, after the end, and after Reset; otherwise it is a
        /// 16-sized block this enumerator frees.
        /// </summary>
        private unsafe CULFileTransferJobWrapper* _currentJob;
    }
}
