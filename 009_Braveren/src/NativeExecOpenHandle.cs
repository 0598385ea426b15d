using System;

public partial class NativeExecOpenHandle : CDisposableInstance, IDisposable
{
    private unsafe CNGVCExecOpen* _t;

    protected virtual void Dispose(bool disposing)
    {
        Release();
    }

    ~NativeExecOpenHandle()
    {
        Dispose(false);
    }

    /// <summary>
    /// Suppressing finalization stops the finalizer from calling Release a second time.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public unsafe CNGVCExecOpen* Obj()
    {
        return _t;
    }

    // Lets go of the native object; the engine owns its memory.
    private unsafe void Release()
    {
        _t = null;
    }
}
