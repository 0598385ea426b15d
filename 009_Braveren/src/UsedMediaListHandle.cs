/*
 * Owns a native used-media list pointer: Obj exposes it, op_Assign hands a new pointer to
 * Module1.AssignUsedMediaList, and Dispose destroys and frees it.
 */
using System;

public partial class UsedMediaListHandle : CDisposableInstance, IDisposable
{
    private unsafe CPUsedMediaList* _t;

    private unsafe void ReleaseNative()
    {
        DisposableInstanceTracker.RemoveInstance(this);
        CPUsedMediaList* ptr = _t;
        // Clearing the field before destroying makes a second release find null and skip, and
        // leaves Obj returning null afterwards.
        _t = null;
        if (ptr != null)
        {
            CPUsedMediaList.destroy(ptr);
            Module1.delete((void*)ptr, 8UL);
        }
        GC.KeepAlive(this);
    }

    [global::System.Runtime.CompilerServices.SpecialName]
    public unsafe UsedMediaListHandle op_Assign(CPUsedMediaList* pT)
    {
        Module1.AssignUsedMediaList(_t, pT);
        GC.KeepAlive(this);
        return this;
    }

    public unsafe CPUsedMediaList* Obj()
    {
        return this._t;
    }

    protected virtual void Dispose(bool disposing)
    {
        this.ReleaseNative();
    }

    public void Dispose()
    {
        this.Dispose(true);
        GC.SuppressFinalize((object)this);
    }
}
