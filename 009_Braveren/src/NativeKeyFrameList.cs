/*
 * Wraps a native pointer for a key frame list. Disposing only clears the pointer, so both handle
 * getters return null afterwards.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using vfcore;

public partial class NativeKeyFrameList : CDisposableInstance, IDisposable
{
    private unsafe ProfileHandle* _t;

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        ReleaseNative();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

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
