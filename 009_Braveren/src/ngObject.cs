/*
 * Extends rtObject with an id and a version counter, refreshes them from the native object before
 * the base class spreads a change, and adds thin subclasses that pass differently typed native
 * pointers, reinterpreted as CPNGObject*, with an id to the base constructor.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using vfcore;

public unsafe partial class ngObject : rtObject
{
    #region Members --------------------------------
    protected NGID _id;
    protected ChangeCount _objectVersion;
    #endregion -------------------------------------

    protected ngObject() { }
    #region Interface Methods --------------------
    public override unsafe void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        ExtractValues(pObj); // update any changed values

        // Runs after ExtractValues, so the wrappers and Changed subscribers the base notifies
        // already see refreshed values.
        base.ObjectChanged(pObj, ctype, customChangeInfos);
    }
    #endregion -----------------------------------

    public ChangeCount Version
    {
        get { return _objectVersion; }
    }
    public NGID Id
    {
        get { return _id; }
    }
    protected override unsafe bool FinishConstruction(rtObject rtobject)
    {
        // A non-ngObject argument makes this cast throw; a null one passes through and is skipped,
        // and only the id is copied, not the version.
        ngObject ngobject = (ngObject)rtobject;
        if (ngobject != null)
        {
            ngobject._id = this._id;
        }
        return true;
    }
    protected override unsafe string GetDebugIdString()
    {
        return string.Format(" ngObject: {0} Ver: {1} Type: {2}",
                this._id.ToString(),
                this._objectVersion.ToString(),
                this.GetType().ToString()
                );
    }
}

public unsafe class ngoClip : ngObject, IRTObjectWrapper
{
    public ngoClip(el* pObj, NGID id) : base((CPNGObject*)pObj, id) { }
}

public unsafe partial class ngoFilterList : ngObject, IRTObjectWrapper
{
    public ngoFilterList(PngNode* pObj, NGID id) : base((CPNGObject*)pObj, id) { }
    public unsafe uint GetFilterCount()
    {
        // Reads the count through the native filter list; the following KeepAlive keeps this
        // object from being finalized before the native call returns.
        uint ret = GetCNGFilterList()->MGetFilterCount();

        GC.KeepAlive(this);
        return ret;
    }
    public unsafe bool GetActive()
    {
        bool ret = GetCNGFilterList()->MGetActive();

        GC.KeepAlive(this);
        return ret;
    }
}

public unsafe class ngoSequence : ngObject, IRTObjectWrapper
{
    public ngoSequence(PngEntry* pObj, NGID id) : base((CPNGObject*)pObj, id) { }
}

public unsafe partial class ngoClipMaskList : ngObject, IRTObjectWrapper
{
    public ngoClipMaskList(PngSlot* pObj, NGID id) : base((CPNGObject*)pObj, id) { }
}
