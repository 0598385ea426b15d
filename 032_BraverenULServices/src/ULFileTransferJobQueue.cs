/*
 * Wraps a native queue of file-transfer jobs. Each constructor builds an owned 32-sized wrapper
 * block from a queue wrapper or from a queue interface. Count and AddJob call Module1 on that
 * block, and AddJob passes the raw interface taken from ULFileTransferJob.GetUnmanagedInterface.
 * Each GetEnumerator call builds a second queue wrapper and hands it to a ULTransferJobEnumerator,
 * which owns and frees it. Dispose and the finalizer share one teardown that frees the queue's own
 * block and nulls the field.
 */
namespace Braveren.ULServices
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class ULFileTransferJobQueue : IULSFileTransferJobQueue, IDisposable
    {
        ~ULFileTransferJobQueue()
        {
            Dispose(false);
        }
        public virtual uint Count
        {
            get
            {
                unsafe
                {
                    uint count = Module1.ULFileTransferJobQueue__GetQueueCount(_jobQueueWrp) ;
                    // Keeps the queue reachable until the native count call returns, so its block
                    // is not freed mid-call.
                    GC.KeepAlive(this);
                    return count;
                }
            }
        }
        /// <summary>
        /// Accepts only a ULFileTransferJob: any other IULSFileTransferJob throws
        /// InvalidCastException, and null throws NullReferenceException. It returns false without a
        /// native call when this queue has no wrapper block.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddJob(IULSFileTransferJob job)
        {
            bool addSuccess;
            unsafe
            {
                addSuccess = false;
                if (_jobQueueWrp != null)
                {
                    // Only the interface pointer read from the job's wrapper is passed; the job
                    // keeps its own wrapper block.
                    addSuccess = Module1.ULFileTransferJobQueue__AddJob(_jobQueueWrp, ((ULFileTransferJob)job).GetUnmanagedInterface()) ;
                }
                GC.KeepAlive(this);
            }
            return addSuccess;
        }
        /// <summary>
        /// Each call makes a separate queue wrapper; the enumerator frees that wrapper in its own
        /// teardown, so enumerator cleanup never touches _jobQueueWrp.
        /// </summary>
        public virtual IEnumerator<IULSFileTransferJob> GetEnumerator()
        {
            unsafe
            {
                CULFileTransferJobQueueWrapper* wrapper = (CULFileTransferJobQueueWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        // If the wrapper constructor throws, the finally frees the raw 32-sized
                        // block and no enumerator is created.
                        wrapper = Module1.CULFileTransferJobQueueWrapper__CULFileTransferJobQueueWrapper(wrapper, _jobQueueWrp) ;
                    }
                    else
                    {
                        wrapper = null;
                    }
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        Module1.delete((void*)wrapper, 32ul);
                    }
                }
                // Ownership of wrapper passes to the enumerator here, and the enumerator's
                // constructor also resets the native cursor.
                ULTransferJobEnumerator ret = new ULTransferJobEnumerator(wrapper);
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Non-generic form, built with the same steps as the generic GetEnumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            unsafe
            {
                CULFileTransferJobQueueWrapper* wrapper = (CULFileTransferJobQueueWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULFileTransferJobQueueWrapper__CULFileTransferJobQueueWrapper(wrapper, _jobQueueWrp) ;
                    }
                    else
                    {
                        wrapper = null;
                    }
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        Module1.delete((void*)wrapper, 32ul);
                    }
                }
                ULTransferJobEnumerator ret = new ULTransferJobEnumerator(wrapper);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// Builds a new block from the given queue wrapper; jobQueueWrp is not stored, so the
        /// caller keeps ownership of it.
        /// </summary>
        internal unsafe ULFileTransferJobQueue(CULFileTransferJobQueueWrapper* jobQueueWrp)
        {
            unsafe
            {
                // Throws before allocating, so a null source leaves nothing to free.
                if (jobQueueWrp == null)
                {
                    throw new Exception("Attempted to create ULFileTransferJobQueue with NULL wrapper");
                }
                CULFileTransferJobQueueWrapper* wrapper = (CULFileTransferJobQueueWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULFileTransferJobQueueWrapper__CULFileTransferJobQueueWrapper(wrapper, jobQueueWrp) ;
                    }
                    else
                    {
                        wrapper = null;
                    }
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        // The size 32 matches the @new above and the delete in
                        // FinalizeReplacement.
                        Module1.delete((void*)wrapper, 32ul);
                    }
                }
                // Null when @new returned null; AddJob checks for that case and then returns
                // false.
                _jobQueueWrp = wrapper;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Same steps as the wrapper overload, starting from a queue interface pointer.
        /// </summary>
        internal unsafe ULFileTransferJobQueue(UnifiedLibrary.IULFileTransferJobQueue* jobQueue)
        {
            unsafe
            {
                if (jobQueue == null)
                {
                    throw new Exception("Attempted to create ULFileTransferJobQueue with NULL interface");
                }
                CULFileTransferJobQueueWrapper* wrapper = (CULFileTransferJobQueueWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULFileTransferJobQueueWrapper__CULFileTransferJobQueueWrapper(wrapper, jobQueue) ;
                    }
                    else
                    {
                        wrapper = null;
                    }
                    constructed = true;
                }
                finally
                {
                    if (!constructed)
                    {
                        Module1.delete((void*)wrapper, 32ul);
                    }
                }
                _jobQueueWrp = wrapper;
                GC.KeepAlive(this);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches reach FinalizeReplacement, so explicit disposal and finalization free
            // the block the same way.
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
                CULFileTransferJobQueueWrapper* wrapper = _jobQueueWrp;
                if (wrapper != null)
                {
                    // The pointer is cleared, so a second teardown finds nothing to free.
                    _jobQueueWrp = null;
                    // The destructor runs on the saved pointer first, then delete frees it with
                    // the allocation size of 32.
                    Module1.CULFileTransferJobQueueWrapper___CULFileTransferJobQueueWrapper(wrapper) ;
                    Module1.delete((void*)wrapper, 32ul);
                }
            }
            GC.KeepAlive(this);
        }

        private unsafe CULFileTransferJobQueueWrapper* _jobQueueWrp;
    }
}
