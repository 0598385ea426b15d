/*
 * Gives subclasses a read-only IList<T> by having them implement only Find, GetItem and GetCount.
 * Lookups, counting, copying and enumeration are built on those three, and every mutating member,
 * including the indexer setter, throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

abstract partial class CListBase<T> : IList<T>
{
	#region IList<T> Members

	/// <summary>
	/// Cleared whenever GetEnumerator hands out a new enumerator, and set by SetEnumeratorDirty.
	/// </summary>
	private Boolean _enumeratorDirty;
	protected abstract Int32 Find(T item);
	protected abstract T GetItem(Int32 index);
	protected abstract Int32 GetCount();

	public virtual T this[Int32 index]
	{
		get { return GetItem(index); }
		set { throw new NotSupportedException(); }
	}

	public virtual Int32 Count
	{
		get { return GetCount(); }
	}

	public virtual Boolean IsReadOnly
	{
		get { return true; }
	}

	public virtual IEnumerator<T> GetEnumerator()
	{
		_enumeratorDirty = false;
		return new CListBaseEnumerator(this);
	}

	public virtual Int32 IndexOf(T item)
	{
		return Find(item);
	}

	public virtual void Insert(Int32 index, T item)
	{
		throw new NotSupportedException();
	}

	public virtual void RemoveAt(Int32 index)
	{
		throw new NotSupportedException();
	}

	public virtual void Add(T item)
	{
		throw new NotSupportedException();
	}

	public virtual void Clear()
	{
		throw new NotSupportedException();
	}

	public virtual Boolean Contains(T item)
	{
		// Relies on Find returning -1 for an absent item.
		return Find(item) != -1;
	}

	public virtual void CopyTo(T[] srcArray, Int32 arrayIndex)
	{
		// Count is read once, and item i is copied to arrayIndex + i, so five items at arrayIndex
		// 2 fill slots 2 to 6.
		Int32 count = Count;
		for (Int32 i = 0; i < count; i++)
		{
			srcArray[arrayIndex + i] = GetItem(i);
		}
	}

	public virtual Boolean Remove(T item)
	{
		throw new NotSupportedException();
	}

	#endregion
	#region IEnumerable<T> Members

	protected virtual System.Collections.IEnumerator IEnumerable_GetEnumerator()
	{
		return GetEnumerator();
	}

	#endregion
	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return IEnumerable_GetEnumerator();
	}

	protected void SetEnumeratorDirty()
	{
		_enumeratorDirty = true;
	}
}
