/*
 * Steps through a WeakList by index, using its Count and its indexer. Once the list's Changed flag
 * is set, InvalidOperationException is thrown until Reset clears the flag and puts the position
 * back to -1.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal partial class WeakList<TItem> : BaseWeakCollection<TItem, EquatableWeakReferenceT<TItem>>, IList<TItem> where TItem : class
{
    private partial class WeakListEnumerator : IEnumerator<TItem>
    {
        public TItem Current
        {
            get
            {
                // All three conditions must hold: MoveNext has been called, the index is below
                // Count, and the list has not changed since the last Reset.
                if (this._index >= 0 && this._index < this._list.Count && !this._list.Changed)
                    return this._list[this._index];

                throw new InvalidOperationException();
            }
        }
        object IEnumerator.Current
        {
            get
            {
                return this.Current;
            }
        }

        public WeakListEnumerator(WeakList<TItem> list)
        {
            this._list = list;
            this._index = -1;
        }

        private void Cleanup()
        {
        }

        public void Reset()
        {
            // Changed is cleared on the list itself, so this also affects any other enumerator
            // over the same list.
            this._list.Changed = false;
            this._index = -1;
        }

        public bool MoveNext()
        {
            if (this._list.Changed)
                throw new InvalidOperationException();

            this._index++;

            return this._index < this._list.Count;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
