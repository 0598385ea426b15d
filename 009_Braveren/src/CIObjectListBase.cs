/*
 * Base for read-only proxy lists. Subclasses supply Find, GetItem and GetCount, and every reading
 * IObjectList member is built on those three, so reads go to the underlying object and nothing is
 * cached here. All mutating members, including the indexer setter, throw NotSupportedException.
 * GetEnumerator clears the dirty flag that subclasses set through SetEnumeratorDirty.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using Braveren.TaltaNia;

[SuppressMessage("Microsoft.Performance","CA1812:AvoidUninstantiatedInternalClasses")]
internal abstract partial class CIObjectListBase<T> : CProxyObjectSnapshot, IObjectList<T>
{
  #region Constructors/destructors
  protected CIObjectListBase(CObjectSnapshot master)
    : base(master)
  {
  }
  #endregion

  #region Implementation
  /// <summary>
  /// The non-generic enumerator is the generic one, so it also resets the dirty flag.
  /// </summary>
  System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
  {
    return GetEnumerator();
  }

  protected void SetEnumeratorDirty()
  {
    _enumeratorDirty = true;
  }

  protected abstract int Find(T item);
  protected abstract T GetItem(int index);
  protected abstract int GetCount();
  #endregion
  #region IObjectList implementation
  public virtual T this[int index]
  {
    get { return GetItem(index); }
    set { throw new NotSupportedException(); }
  }

  public virtual int Count
  {
    get { return GetCount(); }
  }

  public virtual bool IsReadOnly
  {
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    get { return true; }
  }

  public virtual IEnumerator<T> GetEnumerator()
  {
    // The flag is cleared before the new enumerator is handed out.
    _enumeratorDirty = false;
    return new CIObjectListBaseEnumerator(this);
  }

  public virtual int IndexOf(T item)
  {
    return Find(item);
  }

  public virtual void Insert(int index, T item)
  {
    throw new NotSupportedException();
  }

  public virtual void RemoveAt(int index)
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

  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public virtual bool Contains(T item)
  {
    // Only Find's -1 means not found; any other result counts as contained, so for example a
    // result of 3 gives true.
    return (Find(item) != -1) ? true : false;
  }

  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public virtual bool Remove(T item)
  {
    throw new NotSupportedException();
  }

  // Copies the items in list order, starting at arrayIndex of the array.
  public virtual void CopyTo(T[] array, int arrayIndex)
  {
    // The count is read once, before copying. The array must hold arrayIndex plus count slots: 3
    // items at arrayIndex 2 fill slots 2 to 4, and a shorter array throws IndexOutOfRangeException
    // partway through.
    int count = GetCount();
    for (int i = 0; i < count; i++)
      array[arrayIndex + i] = GetItem(i);
  }

  #endregion

  #region Private fields
  private bool _enumeratorDirty;

  #endregion
}
