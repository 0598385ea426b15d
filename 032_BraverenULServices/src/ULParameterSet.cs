/*
 * Wraps a native parameter set. Each constructor builds an owned 32-sized wrapper block from a set
 * wrapper or from a set interface. Mutability, lookup and clearing forward to Module1 calls on
 * that block. Enumeration gives each ULParameterEnumerator its own new wrapper, which that
 * enumerator owns and frees. GetUnmanagedInterface lets ULFileTransferItem and ULFileTransferJob
 * pass a set back to native code. Dispose and the finalizer share a teardown that frees the block
 * and nulls the field.
 */
namespace Braveren.ULServices
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class ULParameterSet : IULSParameterSet, IDisposable
    {
        ~ULParameterSet()
        {
            Dispose(false);
        }
        public virtual bool Mutable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                unsafe
                {
                    // Returns the native flag unchanged; SetNonMutable is the one member here that
                    // changes it, and only toward false.
                    bool mutable = Module1.ULParameterSet__GetMutable(_paramSetWrp) ;
                    GC.KeepAlive(this);
                    return mutable;
                }
            }
        }
        /// <summary>
        /// Does nothing when the set has no wrapper block; no member of this class makes the set
        /// mutable again.
        /// </summary>
        public virtual void SetNonMutable()
        {
            unsafe
            {
                CULParameterSetWrapper* paramSetWrp = _paramSetWrp;
                if (paramSetWrp != null)
                {
                    Module1.ULParameterSet__SetNonMutable(paramSetWrp) ;
                }
                GC.KeepAlive(this);
            }
        }
        public virtual string GetParameter(string key)
        {
            unsafe
            {
                // Null for a key the set does not hold.
                string value = Module1.ULParameterSet__GetParameter(_paramSetWrp, key) ;
                GC.KeepAlive(this);
                return value;
            }
        }
        /// <summary>
        /// Does nothing when the set has no wrapper block.
        /// </summary>
        public virtual void ClearAll()
        {
            unsafe
            {
                CULParameterSetWrapper* paramSetWrp = _paramSetWrp;
                if (paramSetWrp != null)
                {
                    Module1.ULParameterSet__ClearAll(paramSetWrp) ;
                }
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Each call builds a separate wrapper from _paramSetWrp, so every enumerator has its own
        /// native cursor and disposing it leaves this set's block alone.
        /// </summary>
        public virtual IEnumerator<IULSParameter> GetEnumerator()
        {
            unsafe
            {
                CULParameterSetWrapper* wrapper = (CULParameterSetWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        // If the wrapper constructor throws, the finally frees the raw 32-sized
                        // block and no enumerator is created.
                        wrapper = Module1.CULParameterSetWrapper__CULParameterSetWrapper(wrapper, _paramSetWrp) ;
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
                // Ownership of wrapper passes to the enumerator, which resets the cursor in its
                // constructor and frees the block later.
                ULParameterEnumerator ret = new ULParameterEnumerator(wrapper);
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
                CULParameterSetWrapper* wrapper = (CULParameterSetWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULParameterSetWrapper__CULParameterSetWrapper(wrapper, _paramSetWrp) ;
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
                ULParameterEnumerator ret = new ULParameterEnumerator(wrapper);
                GC.KeepAlive(this);
                return ret;
            }
        }
        /// <summary>
        /// Builds a new block from the given set wrapper; paramSetWrp is not stored, so the caller
        /// keeps ownership of it.
        /// </summary>
        internal unsafe ULParameterSet(CULParameterSetWrapper* paramSetWrp)
        {
            unsafe
            {
                // Throws before allocating, so a null source leaves nothing to free.
                if (paramSetWrp == null)
                {
                    throw new Exception("Attempted to create ULParameterSet with NULL wrapper");
                }
                CULParameterSetWrapper* wrapper = (CULParameterSetWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULParameterSetWrapper__CULParameterSetWrapper(wrapper, paramSetWrp) ;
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
                // Null when @new returned null; SetNonMutable and ClearAll check for that case.
                _paramSetWrp = wrapper;
                GC.KeepAlive(this);
            }
        }
        /// <summary>
        /// Same steps as the wrapper overload, starting from a set interface pointer.
        /// </summary>
        internal unsafe ULParameterSet(UnifiedLibrary.IULParameterSet* paramSet)
        {
            unsafe
            {
                if (paramSet == null)
                {
                    throw new Exception("Attempted to create ULParameterSet with NULL interface");
                }
                CULParameterSetWrapper* wrapper = (CULParameterSetWrapper*)Module1.@new(32ul) ;
                bool constructed = false;
                try
                {
                    if (wrapper != null)
                    {
                        wrapper = Module1.CULParameterSetWrapper__CULParameterSetWrapper(wrapper, paramSet) ;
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
                _paramSetWrp = wrapper;
                GC.KeepAlive(this);
            }
        }

        internal unsafe UnifiedLibrary.IULParameterSet* GetUnmanagedInterface()
        {
            unsafe
            {
                // Reads the first pointer stored in the wrapper block as the set's interface; this
                // is the pointer the item and job setters hand to native code.
                UnifiedLibrary.IULParameterSet* ret = *(UnifiedLibrary.IULParameterSet**)_paramSetWrp ;
                GC.KeepAlive(this);
                return ret;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Either route ends in FinalizeReplacement, so disposing and finalizing free the block
            // the same way.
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
                CULParameterSetWrapper* wrapper = _paramSetWrp;
                // The pointer is reset after freeing, so a repeated teardown does nothing.
                if (wrapper != null)
                {
                    // The field is nulled before the native destructor and delete run on the saved
                    // pointer.
                    _paramSetWrp = null;
                    Module1.CULParameterSetWrapper___CULParameterSetWrapper(wrapper) ;
                    // Uses the same size 32 as the @new in both constructors.
                    Module1.delete((void*)wrapper, 32ul);
                }
            }
            GC.KeepAlive(this);
        }

        private unsafe CULParameterSetWrapper* _paramSetWrp;

    }
}
