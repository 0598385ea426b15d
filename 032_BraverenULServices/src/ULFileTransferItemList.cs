/*
 * Wraps a native list of file-transfer items. Each constructor builds an owned native wrapper
 * block of size 32 from another list wrapper or from a list interface. The size, count, add and
 * clear members forward to Module1 calls on that block. Item lookups wrap each returned item in a
 * new ULFileTransferItem, and every GetEnumerator call builds a further wrapper from the current
 * one and passes it to a ULFileTransferItemEnumerator. GC.KeepAlive after native calls keeps the
 * object alive until they return, and Dispose or the finalizer frees the block and nulls the
 * field.
 */
namespace Braveren.ULServices
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Owns the block in _itemListWrp; ULFileTransferJob.FileTransferItemList creates a new
    /// instance of this class on every read.
    /// </summary>
    public class ULFileTransferItemList : IULSFileTransferItemList, IDisposable
    {
        ~ULFileTransferItemList()
        {
            Dispose(false);
        }
        public virtual uint Count
        {
            get
            {
                unsafe
                {
                    uint count = Module1.ULFileTransferItemList__GetFileTransferItemCount(_itemListWrp) ;
                    // Keeps this object, and so its wrapper block, from being finalized before the
                    // native count call has returned.
                    GC.KeepAlive(this);
                    return count;
                }
            }
        }
        public virtual ulong TotalFileSize
        {
            get
            {
                unsafe
                {
                    ulong size = Module1.ULFileTransferItemList__GetTotalFileSize(_itemListWrp) ;
                    GC.KeepAlive(this);
                    return size;
                }
            }
        }
        public virtual ulong MaxFileSize
        {
            get
            {
                unsafe
                {
                    ulong size = Module1.ULFileTransferItemList__GetMaxFileSize(_itemListWrp) ;
                    GC.KeepAlive(this);
                    return size;
                }
            }
        }
        /// <summary>
        /// Gives the new item's index, or -1 when the file cannot be added.
        /// </summary>
        public virtual int AddFileTransferItem(string localFilePath)
        {
            unsafe
            {
                int index = Module1.ULFileTransferItemList__AddFileTransferItem(_itemListWrp, localFilePath) ;
                GC.KeepAlive(this);
                return index;
            }
        }
        /// <summary>
        /// Returns null instead of throwing when the list has no wrapper or the native call yields
        /// no item for index. Otherwise each call creates a new ULFileTransferItem with its own
        /// wrapper block, so two calls for the same index give two distinct objects.
        /// </summary>
        public virtual IULSFileTransferItem GetFileTransferItem(uint index)
        {
            unsafe
            {
                UnifiedLibrary.IULFileTransferItem* item ;
                CULFileTransferItemListWrapper* itemListWrp ;
                IULSFileTransferItem ret = null;
                // The field is read once, so the null test and the native call use the same
                // pointer.
                itemListWrp = _itemListWrp;
                if (itemListWrp != null)
                {
                    item = Module1.ULFileTransferItemList__GetFileTransferItem(itemListWrp, index) ;
                    if (item != null)
                    {
                        // Uses the item's interface-pointer constructor, which builds its own
                        // wrapper; the item does not share this list's block.
                        ret = new ULFileTransferItem(item);
                    }
                }
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// Does nothing when the list has no wrapper block.
        /// </summary>
        public virtual void ClearAll()
        {
            unsafe
            {
                CULFileTransferItemListWrapper* itemListWrp = _itemListWrp;
                if (itemListWrp != null)
                {
                    Module1.ULFileTransferItemList__ClearAll(itemListWrp) ;
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Each call builds a separate wrapper from _itemListWrp and gives it to a new enumerator,
        /// so the list's own block is not the one handed out.
        /// </summary>
        public virtual IEnumerator<IULSFileTransferItem> GetEnumerator()
        {
            unsafe
            {
                CULFileTransferItemListWrapper* wrapper = (CULFileTransferItemListWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        // If the wrapper constructor throws, the finally frees the raw 32-sized
                        // block and the exception leaves before any enumerator is made.
                        wrapper = Module1.CULFileTransferItemListWrapper__CULFileTransferItemListWrapper(wrapper, _itemListWrp) ;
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
                // A null wrapper from a failed @new is still passed to the enumerator.
                ULFileTransferItemEnumerator ret = new ULFileTransferItemEnumerator(wrapper);
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// Non-generic form; it builds its enumerator with the same steps as the generic
        /// GetEnumerator.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            unsafe
            {
                CULFileTransferItemListWrapper* wrapper = (CULFileTransferItemListWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULFileTransferItemListWrapper__CULFileTransferItemListWrapper(wrapper, _itemListWrp) ;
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
                ULFileTransferItemEnumerator ret = new ULFileTransferItemEnumerator(wrapper);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// Builds a new block from the given list wrapper; itemListWrp is not stored, so the caller
        /// still owns it.
        /// </summary>
        internal unsafe ULFileTransferItemList(CULFileTransferItemListWrapper* itemListWrp)
        {
            unsafe
            {
                if (itemListWrp == null)
                {
                    // Throws before allocating, so a null source leaves nothing to free.
                    throw new Exception("Attempted to create ULFileTransferItemList with NULL wrapper");
                }
                CULFileTransferItemListWrapper* wrapper = (CULFileTransferItemListWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULFileTransferItemListWrapper__CULFileTransferItemListWrapper(wrapper, itemListWrp) ;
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
                        // The size 32 matches the @new call above and the delete in
                        // FinalizeReplacement.
                        Module1.delete((void*)wrapper, 32ul);
                    }
                }
                // Stays null when @new returned null; ClearAll and GetFileTransferItem check for
                // that case.
                _itemListWrp = wrapper;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Same steps as the wrapper overload, starting from a native list interface pointer.
        /// </summary>
        internal unsafe ULFileTransferItemList(UnifiedLibrary.IULFileTransferItemList* itemList)
        {
            unsafe
            {
                if (itemList == null)
                {
                    throw new Exception("Attempted to create ULFileTransferItemList with NULL interface");
                }
                CULFileTransferItemListWrapper* wrapper = (CULFileTransferItemListWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULFileTransferItemListWrapper__CULFileTransferItemListWrapper(wrapper, itemList) ;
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
                _itemListWrp = wrapper;
                GC.KeepAlive(this);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // Disposing and finalizing both reach FinalizeReplacement, so the block is freed
                // the same way whichever route runs first.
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
            // Suppressing the finalizer is safe to do here because teardown has already freed the
            // block.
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
                // The field is cleared after freeing, so a repeated teardown finds nothing to free.
                CULFileTransferItemListWrapper* wrapper = _itemListWrp;
                if (wrapper != null)
                {
                    // The destructor runs before delete, and delete uses the same size 32 as the
                    // allocation.
                    Module1.CULFileTransferItemListWrapper___CULFileTransferItemListWrapper(wrapper) ;
                    Module1.delete((void*)wrapper, 32ul);
                    _itemListWrp = null;
                }
            }
            GC.KeepAlive(this);
        }

        private unsafe CULFileTransferItemListWrapper* _itemListWrp;
    }
}
