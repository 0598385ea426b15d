/*
 * Walks a native file transfer item list through a wrapper pointer that the enumerator owns from
 * construction until Dispose or finalization. The constructor and Reset rewind the native cursor.
 * MoveNext advances it and wraps the native current item in a new ULFileTransferItem, which
 * Current returns until the next call. Every native call is followed by GC.KeepAlive, so the
 * finalizer cannot free the wrapper while a call into it is still running.
 */
namespace Braveren.ULServices
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Enumerates an item list through the 32-byte list wrapper it owns and frees.
    /// </summary>
    public class ULFileTransferItemEnumerator : IEnumerator<IULSFileTransferItem>
    {
        ~ULFileTransferItemEnumerator()
        {
            // The enumerator holds only unmanaged memory, so the finalizer frees the wrapper the
            // same way Dispose does.
            Dispose(false);
        }
        public virtual void Reset()
        {
            unsafe
            {
                Module1.ULFileTransferItemListEnumerator__Reset(_itemListWrp) ;
                _current = null;
                GC.KeepAlive(this);
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            unsafe
            {
                // Cleared first so that Current is null once MoveNext returns false.
                _current = null;
                bool moved = Module1.ULFileTransferItemListEnumerator__MoveNext(_itemListWrp) ;
                if (moved)
                {
                    _current = new ULFileTransferItem(Module1.ULFileTransferItemListEnumerator__GetCurrent(_itemListWrp));
                }
                GC.KeepAlive(this);
                return moved;
            }
        }
        public virtual IULSFileTransferItem Current
        {
            get
            {
                return _current;
            }
        }
        object IEnumerator.Current
        {
            get
            {
                return _current;
            }
        }
        /// <summary>
        /// Takes ownership of the list wrapper and rewinds its cursor.
        /// </summary>
        internal unsafe ULFileTransferItemEnumerator(CULFileTransferItemListWrapper* itemListWrp)
        {
            _itemListWrp = itemListWrp;
            Module1.ULFileTransferItemListEnumerator__Reset(itemListWrp) ;
            _current = null;
            GC.KeepAlive(this);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            unsafe
            {
                CULFileTransferItemListWrapper* wrapper = _itemListWrp;
                if (wrapper != null)
                {
                    // The field is nulled before the native destructor and delete run, so a second
                    // Dispose or the finalizer finds nothing to free.
                    _itemListWrp = null;
                    Module1.CULFileTransferItemListWrapper___CULFileTransferItemListWrapper(wrapper) ;
                    Module1.delete((void*)wrapper, 32ul);
                }
            }
            GC.KeepAlive(this);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private unsafe CULFileTransferItemListWrapper* _itemListWrp;
        private IULSFileTransferItem _current;
    }
}
