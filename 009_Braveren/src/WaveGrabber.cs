using System;

/// <summary>
/// Owns a native PRT object pointer. Dispose, or the finalizer if Dispose was not called, releases
/// it through Release, which also removes this instance from the disposable tracker.
/// </summary>
public class WaveGrabber : CDisposableInstance, IDisposable
{
    private unsafe vfcore.CPRTObject* _t;

    protected virtual void Dispose(bool disposing)
    {
        Release();
    }

    ~WaveGrabber()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private unsafe void Release()
    {
        DisposableInstanceTracker.RemoveInstance(this);
        // The field is cleared before the native object is destroyed, so a second Release finds
        // null and only repeats the tracker removal.
        vfcore.CPRTObject* obj = _t;
        _t = null;
        if (obj != null)
        {
            NativeModule.DestroyPrtObject(obj);
            NativeModule.Delete(obj, 8UL);
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Hands the current pointer and pT to the native assign call, then returns this instance so
    /// calls can be chained.
    /// </summary>
    public unsafe WaveGrabber Assign(vfcore.CPRTObject* pT)
    {
        NativeModule.AssignPrtObject(_t, pT);
        GC.KeepAlive(this);
        return this;
    }

    public unsafe vfcore.CPRTObject* Obj()
    {
        return _t;
    }
}
