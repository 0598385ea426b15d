/*
 * Holds a native unmanaged handle. Test reads the handle's object pointer and discards it. An
 * explicit dispose releases the handle.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

internal class WNativeObjectTest : IDisposable
{
    private readonly NativeUnmanagedHandle _UM;

    private unsafe void Test()
    {
        _UM.Obj();
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // On the non-disposing path nothing is released; only an explicit dispose reaches the
        // handle.
        if (!disposing)
        {
            return;
        }

        _UM.Dispose();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
