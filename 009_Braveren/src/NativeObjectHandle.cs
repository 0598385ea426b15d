/*
 * Wraps a native pointer for an object handle. Disposing, on either path, only clears the pointer.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using vfcore;

public partial class NativeObjectHandle : CDisposableInstance, IDisposable
{
    private unsafe ThreadSlot* _t;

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

    // Lets go of the native object; the engine owns its memory.
    private unsafe void ReleaseNative()
    {
        _t = null;
    }
}
