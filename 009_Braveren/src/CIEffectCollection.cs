/*
 * Exposes a snapshot's ngoFilterList as a read-only IEffectCollection. The base list class asks
 * for the count, an item or an index through GetCount, GetItem and Find, and this class answers
 * from the filter list, converting between int and uint indices. Each item is resolved from its
 * filter ID through the document and viewed as an IEffect. Both change and deletion mark the
 * enumerator dirty, and deletion also drops the filter list.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Braveren.TaltaNia;

[SuppressMessage("System.Runtime.InteropServices", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
[DefaultMember("Item")]
internal partial class CIEffectCollection : CIObjectListBase<IEffect>, IEffectCollection
{
  #region Constructors/destructors
  public CIEffectCollection(CObjectSnapshot master)
    : base(master)
  {
    // If fetching the filter list throws, bm stays false and the finally block disposes the partly
    // built proxy.
    bool bm = false;
    try
    {
      _ngoFilterList = MasterObject().As<ngoFilterList>();
      bm = true;
    }
    finally
    {
      if (!bm) Dispose(true);
    }
  }
  #endregion

  #region IEffectCollection implementation
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public virtual bool IsActive(int index)
  {
    // The index is cast to uint, so in the default unchecked context a negative index arrives as a
    // very large value.
    return _ngoFilterList.GetFilterActive((uint)index); 
  }
 
  [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
  public virtual bool IsActive()
  {
    return _ngoFilterList.GetActive();
  }
  public virtual IClipboardObject Clipboard { get { return _ngoFilterList.Clipboard(); } }

  #endregion
  #region Overrides of CProxyObjectSnapshot
  protected override void OnNGObjectChanged()
  {
    SetEnumeratorDirty();
    base.OnNGObjectChanged();

  }
  protected override void OnNGObjectDeleted()
  {
    SetEnumeratorDirty();
    _ngoFilterList = null;
  }

  #endregion
  #region Overrides of CIObjectListBase<IEffect>
  protected override int Find(IEffect item)
  {
    // ObjectId is cast with as, so an ID that is not an NGID is passed on as null.
    return (int)_ngoFilterList.GetFilterIndex(item.ObjectId as NGID);

  }

  protected override int GetCount()
  {
    return (int)_ngoFilterList.GetFilterCount();
  }

  protected override IEffect GetItem(int index)
  {
    // The filter at the index is looked up in this proxy's document and seen as an effect.
    IObjectSnapshot filter = GetDocument().GetObject(_ngoFilterList.GetFilterId((uint)index));
    // A null lookup result is passed back as null rather than being cast.
    return filter == null ? null : filter.As<IEffect>();
  }

  #endregion
  #region Private fields and properties
  private ngoFilterList _ngoFilterList;
  #endregion

  /// <summary>
  /// The factory registered for this proxy's interface: built when the object offers ngoFilterList.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    CreateProxy<ngoFilterList>(args, master => new CIEffectCollection(master));
  }
}
