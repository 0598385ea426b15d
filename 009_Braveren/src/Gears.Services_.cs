/*
 * Enumerates a CIObjectListBase<T> by position, fetching each element with the list's indexer and
 * throwing InvalidOperationException once the list's _enumeratorDirty flag is set. The enumerator
 * shares that flag with the list. MoveNext checks it before stepping, Current checks it along with
 * the bounds on each read, and Reset clears it on the list before rewinding to -1. Dispose(true)
 * routes to ReleaseManagedResources, which does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

internal abstract partial class CIObjectListBase<T> : CProxyObjectSnapshot, Braveren.TaltaNia.IObjectList<T>
{
    private partial class CIObjectListBaseEnumerator : IEnumerator<T>
    {
        // The list walked and the position in it; -1 is before the first item.
        private CIObjectListBase<T> _list;
        private int _index;

        public T Current
        {
            get
            {
                int index = _index;
                if (index >= 0 && index < _list.Count && !_list._enumeratorDirty)
                {
                    return _list[index];
                }
                throw new System.InvalidOperationException();
            }
        }
        object IEnumerator.Current
        {
            get { return Current; }
        }
        public CIObjectListBaseEnumerator(CIObjectListBase<T> list) { _list = list; _index = -1; }
        private void ReleaseManagedResources() { }
        public virtual void Reset()
        {
            _list._enumeratorDirty = false;
            _index = -1;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            if (_list._enumeratorDirty)
            {
                throw new System.InvalidOperationException();
            }
            _index = _index + 1;
            // Returns false once the index reaches Count, so an empty list ends on the first call.
            // Count is read again on every call rather than fixed when enumeration starts.
            return _index < _list.Count;
        }
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing) { ReleaseManagedResources(); }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
