/*
 * Steps through a native parameter set and yields each entry as a new ULParameter. It owns the
 * 32-sized wrapper block it is given, and it resets the native cursor both on creation and on
 * Reset. Dispose and the finalizer share one teardown that frees the block and nulls the field.
 */
namespace Braveren.ULServices
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public partial class ULParameterEnumerator : IEnumerator<IULSParameter>
    {
        ~ULParameterEnumerator()
        {
            Dispose(false);
        }
        public virtual void Reset()
        {
            unsafe
            {
                // Moves only the native cursor; _current keeps the last parameter until the next
                // MoveNext clears it.
                Module1.ULParameterSetEnumerator__Reset(_paramSetWrp) ;
                GC.KeepAlive(this);
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            unsafe
            {
                // Cleared first, so once MoveNext returns false, Current is null rather than the
                // last parameter.
                _current = null;
                bool moved = Module1.ULParameterSetEnumerator__MoveNext(_paramSetWrp) ;
                if (moved)
                {
                    // Key and value are read at this step into a managed ULParameter, so Current
                    // keeps them after the native cursor moves on.
                    _current = new ULParameter(Module1.ULParameterSetEnumerator__GetKey(_paramSetWrp), Module1.ULParameterSetEnumerator__GetValue(_paramSetWrp));
                }
                GC.KeepAlive(this);
                return moved;
            }
        }

        /// <summary>
        /// Returns the stored value: null from the constructor until MoveNext finds a parameter.
        /// </summary>
        public virtual IULSParameter Current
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
        /// Stores paramSetWrp without building a new one, so this enumerator owns it.
        /// ULParameterSet.GetEnumerator makes a fresh wrapper for each enumerator, and this object
        /// frees it in FinalizeReplacement.
        /// </summary>
        internal unsafe ULParameterEnumerator(CULParameterSetWrapper* paramSetWrp)
        {
            _paramSetWrp = paramSetWrp;
            unsafe
            {
                Module1.ULParameterSetEnumerator__Reset(paramSetWrp) ;
            }
            _current = null;
            GC.KeepAlive(this);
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
                CULParameterSetWrapper* wrapper = _paramSetWrp;
                if (wrapper != null)
                {
                    Module1.CULParameterSetWrapper___CULParameterSetWrapper(wrapper) ;
                    // Size 32 matches the @new in ULParameterSet.GetEnumerator that made this
                    // block.
                    Module1.delete((void*)wrapper, 32ul);
                    _paramSetWrp = null;
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Owned by this enumerator; null after teardown.
        /// </summary>
        private unsafe CULParameterSetWrapper* _paramSetWrp;
        /// <summary>
        /// Null before the first successful MoveNext and after MoveNext returns false.
        /// </summary>
        private IULSParameter _current;
    }
}
