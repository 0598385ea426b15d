using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;

/// <seealso cref="Braveren.PinnacleServices.IEffectSource"/>
class CIEffectSource : CProxyObjectSnapshot, IEffectSource
{
#region Construction

    /// <summary>
    /// Wraps the master snapshot as an effect source. Every getter below reads an NGID from the
    /// native source and returns null when that id is invalid.
    /// </summary>
    public CIEffectSource(CObjectSnapshot master)
      : base(master)
    {
        bool constructionSucceeded = false;
        try
        {
            _rtiEffectSource = MasterObject().As<rtiEffectSource>();
            constructionSucceeded = true;
        }
        finally
        {
            if( !constructionSucceeded )
            {
                // if any of the assignments above raise something, we need to do
                // an early dispose on the object since we are not yet returning it
                // from this constructor, which means the pattern of wrapping it in
                // a "using" won't work; and simply allowing the garbage collection
                // to deal with it will also fail because we've initialized an
                // internal reference to it above - which our base wrapper
                // object has added a reference to via AddRef() - HasRefs() on the object
                // would still return true and the object will never be freed!
                Dispose(true);
            }
        }
    }

#endregion

#region IEffectSource Members


public virtual IEffect  GetSourceEffect()
{
    // Level 4 is tested first, so only one trace line is written when both levels are active.
    if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
        DebugLog.LogFunc(341, 4, "CIEffectSource::GetSourceEffect");
    else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
        DebugLog.LogFunc(341, 3, "CIEffectSource::GetSourceEffect");

    CheckState();

    NGID id = _rtiEffectSource.GetSourceEffectId(ObjectId);

    if (id.IsInvalid())
        return null;

    // Only this getter uses TryGetDocumentObject, so an id with no object in the document also
    // returns null instead of reaching As<IEffect>().
    IObjectSnapshot obj = DocumentManager.TryGetDocumentObject(GetDocument(), id);

    if (obj == null)
        return null;

    return obj.As<IEffect>();
}

public virtual IEffect  GetMaskFilter()
{
    if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
        DebugLog.LogFunc(341, 4, "CIEffectSource::GetMaskFilter");
    else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
        DebugLog.LogFunc(341, 3, "CIEffectSource::GetMaskFilter");

    CheckState();

    // The mask, background mask, panel and function getters share one shape: an invalid id gives
    // null, otherwise the document object is cast to IEffect.
    NGID id = _rtiEffectSource.GetMaskFilterId(ObjectId);

    if (id.IsInvalid())
        return null;

    return GetDocument().GetObject(id).As<IEffect>();
}

public virtual IEffect  GetBgMaskFilter()
{
    if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
        DebugLog.LogFunc(341, 4, "CIEffectSource::GetBgMaskFilter");
    else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
        DebugLog.LogFunc(341, 3, "CIEffectSource::GetBgMaskFilter");

    CheckState();

    NGID id = _rtiEffectSource.GetBgMaskFilterId(ObjectId);

    if (id.IsInvalid())
        return null;

    return GetDocument().GetObject(id).As<IEffect>();
}

public virtual IEffect  GetPanelFilter()
{
    if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
        DebugLog.LogFunc(341, 4, "CIEffectSource::GetPanelFilter");
    else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
        DebugLog.LogFunc(341, 3, "CIEffectSource::GetPanelFilter");

    CheckState();

    NGID id = _rtiEffectSource.GetPanelFilterId(ObjectId);

    if (id.IsInvalid())
        return null;

    return GetDocument().GetObject(id).As<IEffect>();
}

public virtual IEffect  GetMaskFunction()
{
    if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
        DebugLog.LogFunc(341, 4, "CIEffectSource::GetMaskFunction");
    else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
        DebugLog.LogFunc(341, 3, "CIEffectSource::GetMaskFunction");

    CheckState();

    NGID id = _rtiEffectSource.GetMaskFunctionId(ObjectId);

    if (id.IsInvalid())
        return null;

    return GetDocument().GetObject(id).As<IEffect>();
}

public virtual IEffect  GetMaskMatFunction()
{
    if (ResDebug.Is_wPrintf_User_Level_Active(341, 4))
        DebugLog.LogFunc(341, 4, "CIEffectSource::GetMaskMatFunction");
    else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
        DebugLog.LogFunc(341, 3, "CIEffectSource::GetMaskMatFunction");

    CheckState();

    NGID id = _rtiEffectSource.GetMaskMatFunctionId(ObjectId);

    if (id.IsInvalid())
        return null;

    return GetDocument().GetObject(id).As<IEffect>();
}

/// <summary>
/// The mask's panel at the index, or null when the source has none there.
/// </summary>
public virtual IMaskPanelSource GetMaskPanel(int nIndex)
{
    CheckState();

    NGID id = _rtiEffectSource.GetMaskPanelId(ObjectId, (uint)nIndex);

    if (id.IsInvalid())
        return null;

    return GetDocument().GetObject(id).As<IMaskPanelSource>();
}

public virtual MaskType  MaskType
{
    get
    {
        return _rtiEffectSource.GetMaskType();
    }
}

public virtual FunctionType  FunctionType
{
    get
    {
        return _rtiEffectSource.GetFunctionType();
    }
}

public virtual FunctionType  MatFunctionType
{
    get
    {
        return _rtiEffectSource.GetMatFunctionType();
    }
}


#endregion

#region Private Members

private rtiEffectSource _rtiEffectSource;
#endregion

	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers rtiEffectSource.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<rtiEffectSource>(args, master => new CIEffectSource(master));
	}
} //end CIEffectSource

/// <summary>
/// Provides the mark times of the panel portion
/// for the creation of projected panels.
/// </summary>
class CIPanelSource : CProxyObjectSnapshot, IMaskPanelSource
{
#region Construction

    public CIPanelSource(CObjectSnapshot master)
        : base(master)
    {
        bool constructionSucceeded = false;
        try
        {
            _rtiPanelSource = MasterObject().As<rtiPanelSource>();
            constructionSucceeded = true;
        }
        finally
        {
            if (!constructionSucceeded)
            {
                // if any of the assignments above raise something, we need to do
                // an early dispose on the object since we are not yet returning it
                // from this constructor, which means the pattern of wrapping it in
                // a "using" won't work; and simply allowing the garbage collection
                // to deal with it will also fail because we've initialized an
                // internal reference to it above - which our base wrapper
                // object has added a reference to via AddRef() - HasRefs() on the object
                // would still return true and the object will never be freed!
                Dispose(true);
            }
        }
    }
#endregion

#region IMaskPanelSource Interface

    /// <summary>
    /// Returns the mark-in time of the panel portion that should be used when creating the projected panel.
    /// </summary>
    /// <value>Internal use only.</value>
    public virtual MTime MarkIn
    {
        get
        {
            return _rtiPanelSource.GetMarkIn();
        }
    }

    /// <summary>
    /// Returns the mark-out time of the panel portion that should be used when creating the projected panel.
    /// </summary>
    /// <value>Internal use only.</value>
    public virtual MTime MarkOut
    {
        get
        {
            return _rtiPanelSource.GetMarkOut();
        }
    }

#endregion

    /// <summary>
    /// The effect whose property the panel shows, and the clip the panel is taken from; null when
    /// the panel has none.
    /// </summary>
    public virtual IEffect GetProperty()
    {
        CheckState();
        NGID id = _rtiPanelSource.GetPropertyId(ObjectId);
        if (id.IsInvalid())
            return null;
        return GetDocument().GetObject(id).As<IEffect>();
    }

    public virtual IBaseClip GetClip()
    {
        CheckState();
        NGID id = _rtiPanelSource.GetClipId(ObjectId);
        if (id.IsInvalid())
            return null;
        return GetDocument().GetObject(id).As<IBaseClip>();
    }

#region Private Members
        private rtiPanelSource _rtiPanelSource;
#endregion

	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers rtiPanelSource.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<rtiPanelSource>(args, master => new CIPanelSource(master));
	}
} // end CIPanelSource


/// <summary>
/// Marks Item as the default member for late-bound and COM callers, so collection[i] resolves to
/// it.
/// </summary>
[System.Reflection.DefaultMember("Item")]
class CIClipMaskCollection : CIObjectListBase<IEffectSource>, IClipMaskCollection
{
#region Construction

    public CIClipMaskCollection(CObjectSnapshot master) 
      : base(master)
    {
        bool constructionSucceeded = false;
        try
        {
            _ngoClipMaskList = MasterObject().As<ngoClipMaskList>();
            constructionSucceeded = true;
        }
        finally
        {
            if (!constructionSucceeded)
            {
                // if any of the assignments above raise something, we need to do
                // an early dispose on the object since we are not yet returning it
                // from this constructor, which means the pattern of wrapping it in
                // a "using" won't work; and simply allowing the garbage collection
                // to deal with it will also fail because we've initialized an
                // internal reference to it above - which our base wrapper
                // object has added a reference to via AddRef() - HasRefs() on the object
                // would still return true and the object will never be freed!
                Dispose(true);
            }
        }
    }
#endregion

#region IClipMaskCollection Members

    public virtual int GetClipMaskNameIndex(int Index)
    {
        // Index is cast to uint, so a negative index wraps: -1 becomes 4294967295.
        return (int) _ngoClipMaskList.GetClipMaskNameIndex((uint) Index);
    }

    /// <summary>
    /// The clip mask the user selected in the list, and its index; null and uint.MaxValue when none
    /// is selected.
    /// </summary>
    public virtual IEffectSource GetSelectedClipMask()
    {
        uint index = GetSelectedClipMaskIndex();
        return index == uint.MaxValue ? null : GetItem((int)index);
    }

    public virtual uint GetSelectedClipMaskIndex()
    {
        return _ngoClipMaskList.GetSelectedIndex();
    }
#endregion

#region CIObjectListBase Overrides

    protected override IEffectSource GetItem(int index)
    {
        // The mask at the index is looked up in this proxy's document and seen as an effect source.
        IObjectSnapshot mask = GetDocument().GetObject(_ngoClipMaskList.GetFilterId((uint)index));
        return mask == null ? null : mask.As<IEffectSource>();
    }

    protected override void OnNGObjectChanged()
    {
        // The enumerator is marked stale before the base class reacts, so it is rebuilt on the
        // next enumeration.
        SetEnumeratorDirty();
        base.OnNGObjectChanged();
    }

    protected override void OnNGObjectDeleted()
    {
        // Once deleted, the native list reference is dropped. Find, GetCount and
        // GetClipMaskNameIndex dereference it, so they must not be called after this point.
        SetEnumeratorDirty();
        _ngoClipMaskList = null;
    }

    protected override int Find(IEffectSource item)
    {
        // GetFilterIndex takes an argument that's either NGID or NGMID structure,
        // so we need an explicit cast to it.
        return (int)_ngoClipMaskList.GetFilterIndex(item.ObjectId as NGID);
    }

    protected override int GetCount()
    {
        // The count comes from the native unsigned filter count and is narrowed to int.
        return (int) _ngoClipMaskList.GetFilterCount();
    }

#endregion

#region Private Members

    private ngoClipMaskList _ngoClipMaskList;
#endregion

	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers ngoClipMaskList.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<ngoClipMaskList>(args, master => new CIClipMaskCollection(master));
	}
} // class CIClipMaskCollection
