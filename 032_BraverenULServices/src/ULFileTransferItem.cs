/*
 * Wraps one native file-transfer item for managed callers. Each constructor builds a private
 * native wrapper block around either an existing item wrapper or an item interface pointer. Every
 * property or method then passes that block to a Module1 function and converts the result, casting
 * native enums to the managed MediaType and FileTransferStatus. After each native call,
 * GC.KeepAlive keeps the object, and so its block, from being finalized mid-call. Dispose and the
 * finalizer share one teardown that destroys and frees the block, then nulls the field.
 * ULFileTransferItemList.GetFileTransferItem creates these objects through the interface
 * constructor.
 */
namespace Braveren.ULServices
{
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Holds its native state only in _transferItemWrp, which every member reads; after teardown
    /// that field is null.
    /// </summary>
    public class ULFileTransferItem : IULSFileTransferItem, IDisposable
    {
        /// <summary>
        /// Runs only when Dispose was not called, because Dispose suppresses finalization; it takes
        /// the same teardown route with disposing set to false.
        /// </summary>
        ~ULFileTransferItem()
        {
            Dispose(false);
        }
        public virtual string FileName
        {
            get
            {
                unsafe
                {
                    string fileName = Module1.ULFileTransferItem__GetFileName(_transferItemWrp) ;
                    // GC.KeepAlive keeps this object reachable until the native call has returned,
                    // so the finalizer cannot free _transferItemWrp while Module1 still reads it;
                    // the same step follows each native call in this class.
                    GC.KeepAlive(this);
                    return fileName;
                }
            }
        }
        public virtual string LocalFilePath
        {
            get
            {
                unsafe
                {
                    string localFilePath = Module1.ULFileTransferItem__GetLocalFilePath(_transferItemWrp) ;
                    GC.KeepAlive(this);
                    return localFilePath;
                }
            }
        }
        public virtual string StatusLocalizedMessage
        {
            get
            {
                unsafe
                {
                    string message = Module1.ULFileTransferItem__GetStatusLocalizedMessage(_transferItemWrp) ;
                    GC.KeepAlive(this);
                    return message;
                }
            }
        }
        public virtual string TransferDetails
        {
            get
            {
                unsafe
                {
                    string details = Module1.ULFileTransferItem__GetTransferDetails(_transferItemWrp) ;
                    GC.KeepAlive(this);
                    return details;
                }
            }
        }
        public virtual string ErrorReason
        {
            get
            {
                unsafe
                {
                    string reason = Module1.ULFileTransferItem__GetErrorReason(_transferItemWrp) ;
                    GC.KeepAlive(this);
                    return reason;
                }
            }
        }
        public virtual void SetMetadataParameter(string key, string value)
        {
            unsafe
            {
                Module1.ULFileTransferItem__SetMetadataParameter(_transferItemWrp, key, value) ;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Adds the value after the separator, or sets it when the parameter is empty.
        /// </summary>
        public virtual void AppendMetadataParameter(string key, string value, string separator)
        {
            unsafe
            {
                Module1.ULFileTransferItem__AppendMetadataParameter(_transferItemWrp, key, value, separator) ;
                GC.KeepAlive(this);
            }
        }
        public virtual MediaType FileType
        {
            get
            {
                unsafe
                {
                    UnifiedLibrary.MediaType fileType = Module1.ULFileTransferItem__GetFileType(_transferItemWrp) ;
                    GC.KeepAlive(this);
                    // The native enum is cast straight to the managed one by numeric value, so
                    // both enums must keep the same numbers for each member.
                    return (MediaType)fileType;
                }
            }
            set
            {
                unsafe
                {
                    // The cast runs the other way here, by numeric value, so a managed value with
                    // no native counterpart is passed on unchanged.
                    Module1.ULFileTransferItem__SetFileType(_transferItemWrp, (UnifiedLibrary.MediaType)value) ;
                    GC.KeepAlive(this);
                }
            }
        }
        public virtual IULSParameterSet Metadata
        {
            get
            {
                unsafe
                {
                    // Each read builds a new ULParameterSet with its own wrapper block, so
                    // repeated reads give distinct objects that each free their block on Dispose
                    // or finalization; a null interface from the native call makes that
                    // constructor throw.
                    ULParameterSet metaData = new ULParameterSet(Module1.ULFileTransferItem__GetMetadata(_transferItemWrp)) ;
                    GC.KeepAlive(this);
                    return metaData;
                }
            }
            set
            {
                unsafe
                {
                    // The value must be a ULParameterSet: the cast throws InvalidCastException for
                    // any other IULSParameterSet, and a null value throws NullReferenceException;
                    // only the set's unmanaged interface pointer is handed on.
                    Module1.ULFileTransferItem__SetMetadata(_transferItemWrp, (((ULParameterSet)value).GetUnmanagedInterface())) ;
                    GC.KeepAlive(this);
                }
            }
        }
        public virtual ulong TotalTransferSize
        {
            get
            {
                unsafe
                {
                    ulong size = Module1.ULFileTransferItem__GetTotalTransferSize(_transferItemWrp) ;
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
                    ulong size = Module1.ULFileTransferItem__GetCurrentTransferSize(_transferItemWrp) ;
                    GC.KeepAlive(this);
                    return size;
                }
            }
        }
        public virtual FileTransferStatus Status
        {
            get
            {
                unsafe
                {
                    UnifiedLibrary.FileTransferStatus status = Module1.ULFileTransferItem__GetStatus(_transferItemWrp) ;
                    GC.KeepAlive(this);
                    return (FileTransferStatus)status;
                }
            }
        }
        /// <summary>
        /// Builds a new wrapper from an existing one; transferItemWrp itself is never stored, so
        /// the caller still owns it and this object owns only the new block.
        /// </summary>
        internal unsafe ULFileTransferItem(CULFileTransferItemWrapper* transferItemWrp)
        {
            unsafe
            {
                // A null source throws before anything is allocated, so nothing is left to free.
                if (transferItemWrp == null)
                {
                    throw new Exception("Attempted to create ULFileTransferItem with NULL wrapper");
                }
                // The size 16 must match every Module1.delete for this block, both in the finally
                // below and in FinalizeReplacement.
                CULFileTransferItemWrapper* wrapper = (CULFileTransferItemWrapper*)Module1.@new(16ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        // The wrapper constructor runs inside the raw block; if it throws,
                        // constructed stays false and the finally frees the raw block, since
                        // wrapper still holds the @new result at that point.
                        wrapper = Module1.CULFileTransferItemWrapper__CULFileTransferItemWrapper(wrapper, transferItemWrp) ;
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
                // When @new gave null, wrapper stays null and so does the field, leaving this
                // object with no native block.
                _transferItemWrp = wrapper;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Same steps as the wrapper overload, but it starts from an item interface pointer.
        /// </summary>
        internal unsafe ULFileTransferItem(UnifiedLibrary.IULFileTransferItem* item)
        {
            unsafe
            {
                if (item == null)
                {
                    throw new Exception("Attempted to create ULFileTransferItem with NULL interface");
                }
                CULFileTransferItemWrapper* wrapper = (CULFileTransferItemWrapper*)Module1.@new(16ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULFileTransferItemWrapper__CULFileTransferItemWrapper(wrapper, item) ;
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
                _transferItemWrp = wrapper;
                GC.KeepAlive(this);
            }
        }

        internal unsafe UnifiedLibrary.IULFileTransferItem* GetUnmanagedInterface()
        {
            unsafe
            {
                // Reads the pointer stored at the start of the wrapper block as the item's
                // interface, so this depends on the wrapper keeping that pointer as its first
                // field.
                UnifiedLibrary.IULFileTransferItem* ret = *(UnifiedLibrary.IULFileTransferItem**)_transferItemWrp ;
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Both branches end in FinalizeReplacement, so explicit disposal and finalization free the
        /// block the same way; disposing only picks the route.
        /// </summary>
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
        /// <summary>
        /// Frees the native block now and suppresses the finalizer, which would find nothing left
        /// to free.
        /// </summary>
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
                CULFileTransferItemWrapper* wrapper = _transferItemWrp;
                if (wrapper != null)
                {
                    // The pointer is cleared before freeing, so the teardown runs only once.
                    _transferItemWrp = null;
                    // The native destructor runs on the saved pointer before delete returns the
                    // 16-sized block, the reverse of the construction order.
                    Module1.CULFileTransferItemWrapper___CULFileTransferItemWrapper(wrapper) ;
                    Module1.delete((void*)wrapper, 16ul);
                }
            }
            GC.KeepAlive(this);
        }

        private unsafe CULFileTransferItemWrapper* _transferItemWrp;
    }
}
