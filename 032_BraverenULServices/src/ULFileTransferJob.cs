/*
 * Wraps one native file-transfer job. Both constructors build an owned 16-sized wrapper block and
 * then call InitJobCache, which reads the job id and provider once. JobId and Provider therefore
 * return managed fields, while every other member calls Module1 on each access. Item lists and
 * parameter sets come back as new managed wrappers on every read, each owning its own native
 * block. GetUnmanagedInterface gives ULFileTransferJobQueue.AddJob the raw job interface, and the
 * shared Dispose and finalizer teardown frees the block and nulls the field.
 */
namespace Braveren.ULServices
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class ULFileTransferJob : IULSFileTransferJob, IDisposable
    {
        /// <summary>
        /// Runs only if Dispose was not called; it reaches the same teardown as Dispose.
        /// </summary>
        ~ULFileTransferJob()
        {
            Dispose(false);
        }
        /// <summary>
        /// No native call is made: this returns the Guid stored by InitJobCache during
        /// construction.
        /// </summary>
        public virtual Guid JobId
        {
            get
            {
                return _jobId;
            }
        }
        /// <summary>
        /// Returns the same ULProvider instance on every read, the one built in InitJobCache.
        /// </summary>
        public virtual IULSProvider Provider
        {
            get
            {
                return _provider;
            }
        }
        /// <summary>
        /// The provider's page on which the user confirms this job's web session.
        /// </summary>
        public virtual string WebAppUrl
        {
            get
            {
                unsafe
                {
                    string url = Module1.ULFileTransferJob__GetWebAppUrl(_transferJobWrp) ;
                    // Keeps this job reachable until the native call returns, so the finalizer
                    // cannot free _transferJobWrp while it is in use; each native call in this
                    // class is followed by this step.
                    GC.KeepAlive(this);
                    return url;
                }
            }
        }
        public virtual FileTransferDirection TransferDirection
        {
            get
            {
                unsafe
                {
                    UnifiedLibrary.FileTransferDirection dir = Module1.ULFileTransferJob__GetTransferDirection(_transferJobWrp) ;
                    GC.KeepAlive(this);
                    // The native direction enum is cast by numeric value, so both enums must keep
                    // the same numbers.
                    return (FileTransferDirection)dir;
                }
            }
        }
        public virtual uint Priority
        {
            get
            {
                unsafe
                {
                    uint priority = Module1.ULFileTransferJob__GetPriority(_transferJobWrp) ;
                    GC.KeepAlive(this);
                    return priority;
                }
            }
            set
            {
                unsafe
                {
                    // The value is passed on unchanged; no range check is made on this side.
                    Module1.ULFileTransferJob__SetPriority(_transferJobWrp, value) ;
                    GC.KeepAlive(this);
                }
            }
        }
        public virtual IULSFileTransferItemList FileTransferItemList
        {
            get
            {
                unsafe
                {
                    // Each read wraps the native list in a new ULFileTransferItemList with its own
                    // 32-sized block; a null list from the native call makes that constructor
                    // throw.
                    ULFileTransferItemList itemList = new ULFileTransferItemList(Module1.ULFileTransferJob__GetFileTransferItemList(_transferJobWrp)) ;
                    GC.KeepAlive(this);
                    return itemList;
                }
            }
        }
        public virtual IULSParameterSet DefaultParameters
        {
            get
            {
                unsafe
                {
                    // Each read builds a new ULParameterSet, so changes made through one returned
                    // object are seen through another only if the native side shares the set.
                    ULParameterSet parameters = new ULParameterSet(Module1.ULFileTransferJob__GetDefaultParameters(_transferJobWrp)) ;
                    GC.KeepAlive(this);
                    return parameters;
                }
            }
            set
            {
                unsafe
                {
                    // Only a ULParameterSet is accepted: any other IULSParameterSet throws
                    // InvalidCastException, and null throws NullReferenceException before the
                    // native call.
                    Module1.ULFileTransferJob__SetDefaultParameters(_transferJobWrp, (((ULParameterSet)value).GetUnmanagedInterface())) ;
                    GC.KeepAlive(this);
                }
            }
        }
        public virtual IULSParameterSet TransferParameters
        {
            get
            {
                unsafe
                {
                    // Read-only counterpart of DefaultParameters; each read gives a new
                    // ULParameterSet that frees its own block.
                    ULParameterSet parameters = new ULParameterSet(Module1.ULFileTransferJob__GetTransferParameters(_transferJobWrp)) ;
                    GC.KeepAlive(this);
                    return parameters;
                }
            }
        }
        public virtual FileTransferStatus Status
        {
            get
            {
                unsafe
                {
                    UnifiedLibrary.FileTransferStatus status = Module1.ULFileTransferJob__GetStatus(_transferJobWrp) ;
                    GC.KeepAlive(this);
                    // The status is cast by numeric value into the managed enum, the same cast
                    // ULFileTransferItem.Status uses.
                    return (FileTransferStatus)status;
                }
            }
        }
        public virtual ulong TotalTransferSize
        {
            get
            {
                unsafe
                {
                    ulong size = Module1.ULFileTransferJob__GetTotalTransferSize(_transferJobWrp) ;
                    GC.KeepAlive(this);
                    return size;
                }
            }
        }
        public virtual ulong CurrentTransferSize
        {
            get
            {
                unsafe
                {
                    ulong size = Module1.ULFileTransferJob__GetCurrentTransferSize(_transferJobWrp) ;
                    GC.KeepAlive(this);
                    return size;
                }
            }
        }
        public virtual uint TotalTransferCount
        {
            get
            {
                unsafe
                {
                    uint count = Module1.ULFileTransferJob__GetTotalTransferCount(_transferJobWrp) ;
                    GC.KeepAlive(this);
                    return count;
                }
            }
        }
        public virtual uint CurrentTransferCount
        {
            get
            {
                unsafe
                {
                    uint count = Module1.ULFileTransferJob__GetCurrentTransferCount(_transferJobWrp) ;
                    GC.KeepAlive(this);
                    return count;
                }
            }
        }
        public virtual uint CurrentTransferFileIndex
        {
            get
            {
                unsafe
                {
                    uint index = Module1.ULFileTransferJob__GetCurrentTransferFileIndex(_transferJobWrp) ;
                    GC.KeepAlive(this);
                    return index;
                }
            }
        }
        public virtual uint TimeRemaining
        {
            get
            {
                unsafe
                {
                    uint timeRemaining = Module1.ULFileTransferJob__GetEstimatedTimeRemaining(_transferJobWrp) ;
                    GC.KeepAlive(this);
                    return timeRemaining;
                }
            }
        }
        /// <summary>
        /// Each of the bool operations below returns the native result unchanged; MarshalAs U1
        /// marks the return as a one-byte bool.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ProcessWebSessionResult()
        {
            unsafe
            {
                bool processed = Module1.ULFileTransferJob__ProcessWebSessionResult(_transferJobWrp) ;
                GC.KeepAlive(this);
                return processed;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool UpdateTransferStatus()
        {
            unsafe
            {
                bool updated = Module1.ULFileTransferJob__UpdateTransferStatus(_transferJobWrp) ;
                GC.KeepAlive(this);
                return updated;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Cancel()
        {
            unsafe
            {
                bool cancelled = Module1.ULFileTransferJob__Cancel(_transferJobWrp) ;
                GC.KeepAlive(this);
                return cancelled;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Deactivate()
        {
            unsafe
            {
                bool deactivated = Module1.ULFileTransferJob__Deactivate(_transferJobWrp) ;
                GC.KeepAlive(this);
                return deactivated;
            }
        }
        /// <summary>
        /// ULTransferJobEnumerator.GetCurrent uses this overload with its current job wrapper. The
        /// new job builds its own block and does not keep the enumerator's pointer, which the
        /// enumerator frees on its next MoveNext.
        /// </summary>
        internal unsafe ULFileTransferJob(CULFileTransferJobWrapper* transferJobWrp)
        {
            unsafe
            {
                // Throws before allocating, so a null source leaves nothing behind.
                if (transferJobWrp == null)
                {
                    throw new Exception("Attempted to create ULFileTransferJob with NULL wrapper");
                }
                CULFileTransferJobWrapper* wrapper = (CULFileTransferJobWrapper*)Module1.@new(16ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        // If this throws, constructed stays false and the finally frees the raw
                        // 16-sized block that wrapper still holds.
                        wrapper = Module1.CULFileTransferJobWrapper__CULFileTransferJobWrapper(wrapper, transferJobWrp) ;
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
                        Module1.delete((void*)wrapper, 16ul);
                    }
                }
                _transferJobWrp = wrapper;
                // Must run after the field is set, because both of its reads go through
                // _transferJobWrp; if it throws, the finalizer still frees the block already
                // stored.
                InitJobCache();
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Same steps as the wrapper overload, starting from a job interface pointer.
        /// </summary>
        internal unsafe ULFileTransferJob(UnifiedLibrary.IULFileTransferJob* job)
        {
            unsafe
            {
                if (job == null)
                {
                    throw new Exception("Attempted to create ULFileTransferJob with NULL interface");
                }
                CULFileTransferJobWrapper* wrapper = (CULFileTransferJobWrapper*)Module1.@new(16ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULFileTransferJobWrapper__CULFileTransferJobWrapper(wrapper, job) ;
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
                        Module1.delete((void*)wrapper, 16ul);
                    }
                }
                _transferJobWrp = wrapper;
                InitJobCache();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Caches the values that stay for the job's life: its id and its provider.
        /// </summary>
        private unsafe void InitJobCache()
        {
            // The id is read only here, so JobId keeps this value for the object's life.
            _jobId = Module1.ULFileTransferJob__GetJobId(_transferJobWrp) ;
            // A single ULProvider is built here and shared by every Provider read.
            _provider = new ULProvider(Module1.ULFileTransferJob__GetProvider(_transferJobWrp)) ;
        }

        internal unsafe UnifiedLibrary.IULFileTransferJob* GetUnmanagedInterface()
        {
            unsafe
            {
                // Reads the first pointer stored in the wrapper block as the job interface;
                // ULFileTransferJobQueue.AddJob passes it to native code.
                UnifiedLibrary.IULFileTransferJob* ret = *(UnifiedLibrary.IULFileTransferJob**)_transferJobWrp ;
                GC.KeepAlive(this);
                return ret;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Either route ends in FinalizeReplacement, so disposing and finalizing free the block
            // in the same way.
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
                CULFileTransferJobWrapper* wrapper = _transferJobWrp;
                if (wrapper != null)
                {
                    _transferJobWrp = null;
                    // The pointer is reset before freeing, so a second teardown does nothing.
                    Module1.CULFileTransferJobWrapper___CULFileTransferJobWrapper(wrapper) ;
                    // Runs after the destructor, with the same size 16 used by @new in both
                    // constructors.
                    Module1.delete((void*)wrapper, 16ul);
                }
            }
            GC.KeepAlive(this);
        }

        private unsafe CULFileTransferJobWrapper* _transferJobWrp;
        /// <summary>
        /// Set once by InitJobCache and never changed afterwards.
        /// </summary>
        private Guid _jobId;
        /// <summary>
        /// Set once by InitJobCache; it holds a ULProvider built from the native provider.
        /// </summary>
        private IULSProvider _provider;

    }
}
