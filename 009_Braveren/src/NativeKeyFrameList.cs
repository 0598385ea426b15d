using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using vfcore;

public partial class NativeKeyFrameList : CDisposableInstance, IDisposable
{
    private unsafe ProfileHandle* _t;

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool A_0)
    {
        // Disposal releases the native object whatever the flag, including on the finalizer path.
        ReleaseNative();
    }

    public void Dispose()
    {
        Dispose(A_0: true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Returns the raw pointer. It is not valid after disposal.
    /// </summary>
    public unsafe ProfileHandle* GetHandle()
    {
        return _t;
    }

    protected unsafe ProfileHandle* GetProtectedHandle()
    {
        return _t;
    }

    // Lets go of the native object; the engine owns its memory.
    private unsafe void ReleaseNative()
    {
        _t = null;
    }
}
