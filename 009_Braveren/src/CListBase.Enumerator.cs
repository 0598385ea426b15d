/*
 * Walks a CListBase<T> by index, reading each item through the list's indexer, and stops working
 * once the list's _enumeratorDirty flag is set. MoveNext advances the position and checks it
 * against Count, and Current checks the position, Count and the flag again on every read. Reset
 * clears the flag on the list itself, so every enumerator holding that list sees the change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal abstract partial class CListBase<T> : IList<T>
{
    public partial class CListBaseEnumerator : IEnumerator<T>
    {
        // The list walked and the position in it; -1 is before the first item.
        private CListBase<T> _list;
        private int _index;

        public T Current
        {
            get
            {
                int index = _index;
                // Throws before the first MoveNext (index -1), past the end, or once the flag is
                // set. With two items, the third MoveNext leaves the index at 2, which fails the
                // bound.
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
        public CListBaseEnumerator(CListBase<T> list) { _list = list; _index = -1; }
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
            // The index keeps growing past the end. On an empty list the first call makes it 0 and
            // returns false.
            _index = _index + 1;
            return _index < _list.Count;
        }
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
        }
        /// <summary>
        /// Dispose(true) runs an empty overload, so disposing only stops finalization.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
