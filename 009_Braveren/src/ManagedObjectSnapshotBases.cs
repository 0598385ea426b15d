/*
 * Enumerators for two list base classes step through the owning list by index, starting at -1, and
 * read each item through the list's indexer. Both check the list's _enumeratorDirty flag: MoveNext
 * and Current throw InvalidOperationException while it is set, and only Reset clears it. The flag
 * lives on the list, not on the enumerator, so a Reset on one enumerator also clears it for every
 * other enumerator over the same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Braveren.TaltaNia;

internal abstract partial class CIObjectListBase<T> : CProxyObjectSnapshot, IObjectList<T>
{
    private partial class CIObjectListBaseEnumerator : IEnumerator<T>
    {
        public T Current
        {
            get
            {
                // Current throws before the first MoveNext (index -1), past the end, or while the
                // list is dirty. For a two-item list, index 2 fails the Count check.
                if (this._index >= 0)
                {
                    int i = this._index;

                    if (i < this._list.Count)
                    {
                        CIObjectListBase<T> list = this._list;

                        if (!list._enumeratorDirty)
                            return list[i];
                    }
                }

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

        public CIObjectListBaseEnumerator(CIObjectListBase<T> list)
        {
            this._list = list;
            // Index -1 means the position before the first item, so MoveNext has to run before
            // Current can be read.
            this._index = -1;
        }

        private void Cleanup()
        {
        }

        public void Reset()
        {
            // Clearing the list-wide dirty flag here is what lets enumeration start over after the
            // list has changed.
            this._list._enumeratorDirty = false;
            this._index = -1;
        }

        public bool MoveNext()
        {
            if (this._list._enumeratorDirty)
                throw new InvalidOperationException();

            // After the increment, false is returned once the index reaches Count. The index stays
            // there, so Current keeps throwing.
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

internal abstract partial class CListBase<T> : IList<T>
{
    public partial class CListBaseEnumerator : IEnumerator<T>
    {
        public T Current
        {
            get
            {
                if (this._index >= 0)
                {
                    int i = this._index;

                    if (i < this._list.Count)
                    {
                        CListBase<T> list = this._list;

                        if (!list._enumeratorDirty)
                            return list[i];
                    }
                }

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

        public CListBaseEnumerator(CListBase<T> list)
        {
            this._list = list;
            this._index = -1;
        }

        public void Reset()
        {
            // The same rule holds here: Reset clears the shared flag on the list and moves the
            // position back to before the first item.
            this._list._enumeratorDirty = false;
            this._index = -1;
        }

        public bool MoveNext()
        {
            if (this._list._enumeratorDirty)
                throw new InvalidOperationException();

            this._index++;

            // For a list whose Count is 3, the calls return true for indexes 0 to 2 and false at
            // 3.
            return this._index < this._list.Count;
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
