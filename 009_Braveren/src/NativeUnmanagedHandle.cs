/*
 * Holds a pointer to an unmanaged object. Obj hands the pointer out as is, and dispose calls
 * ReleaseNative whatever the value of disposing.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

public partial class NativeUnmanagedHandle : CDisposableInstance, IDisposable
{
    private unsafe CUnmanaged* _t;

    /// <summary>
    /// Returns the stored pointer with no check; callers must not keep it past disposal.
    /// </summary>
    public unsafe CUnmanaged* Obj()
    {
        return _t;
    }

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
}
