/*
 * Owns a native SessionHandle pointer whose validity the implicit bool tests through Module1.mhs.
 * Both dispose paths call ReleaseHandle, which unregisters the instance from
 * DisposableInstanceTracker and hands the pointer to Module1.mgv and delete.
 */
using System;
using System.Threading;   // For synchronization
using Braveren.TaltaNia; // For ID, ObjectChangedInfo

public partial class ObjectHandle : CDisposableInstance, IDisposable
{
    private unsafe SessionHandle* _t;

    private void DestroyHandle()
    {
        ReleaseHandle();
    }

    private unsafe void ReleaseHandle()
    {
        DisposableInstanceTracker.RemoveInstance(this);
        SessionHandle* pTemp = _t;
        // Clearing _t before the native calls means a repeated release finds null and skips them.
        _t = null;
        if (pTemp != null)
        {
            Module1.mgv((vfcore.CPObjectMemory*)pTemp);
            Module1.delete(pTemp, 8);
        }
        GC.KeepAlive(this);
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            ReleaseHandle();
        }
        else
        {
            ReleaseHandle();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }


    public unsafe SessionHandle* Obj()
    {
        return _t;
    }

    protected unsafe SessionHandle* Ptr()
    {
        return _t;
    }

    public unsafe ObjectHandle op_Assign(SessionHandle* pT)
    {
        // Passes the current and the new pointer to Module1.mfx; this method itself does not
        // assign _t.
        Module1.mfx((vfcore.CPObjectMemory*)_t, (vfcore.CPObjectMemory*)pT);
        GC.KeepAlive(this);

        return this;
    }

    public static unsafe SessionHandle* op_MemberSelection(ObjectHandle WPT)
    {
        return WPT._t;   
    }
    
    public static unsafe implicit operator bool(ObjectHandle WPT)
    {
        // A null pointer yields false without calling Module1.mhs.
        return WPT._t != null && Module1.mhs((vfcore.CPObjectMemory*)WPT._t);
    }
}
