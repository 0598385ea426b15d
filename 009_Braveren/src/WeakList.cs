/*
 * Gives index-based enumeration over a WeakList<TItem>, guarded by the list's Changed property.
 * The constructor starts at -1. MoveNext throws if Changed is set and otherwise steps forward
 * while the index stays below Count. Current re-checks the bounds and Changed before reading
 * through the list's indexer. Reset sets Changed back to false on the list and rewinds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class WeakList<TItem> : BaseWeakCollection<TItem, EquatableWeakReferenceT<TItem>>, IList<TItem> where TItem : class
{
    private partial class WeakListEnumerator : IEnumerator<TItem>
    {
        public TItem Current
        {
            get
            {
                if (_index >= 0 && _index < _list.Count && !_list.Changed)
                {
                    return _list[_index];
                }
                throw new System.InvalidOperationException();
            }
        }
        object IEnumerator.Current
        {
            get { return Current; }
        }
        public WeakListEnumerator(WeakList<TItem> list) { _list = list; _index = -1; }
        private void ReleaseManagedResources() { }
        public virtual void Reset()
        {
            // Writing Changed on the list re-enables enumeration for every enumerator of that
            // list, not only this one.
            _list.Changed = false;
            _index = -1;
        }
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool MoveNext()
        {
            if (_list.Changed)
            {
                throw new System.InvalidOperationException();
            }
            _index = _index + 1;
            // After the last item the index equals Count, so a later Current throws instead of
            // reading out of range.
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
