/*
 * Wraps a raw AtlValueA pointer: op_Assign copies a value into it through a native call, the
 * implicit conversions expose or test the pointer, and disposal just clears the field without
 * freeing anything.
 */
using System;
using System.Runtime.ExceptionServices;

public partial class NativeOtPointer : CDisposableInstance, IDisposable
{
    private unsafe AtlValueA* _t;

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(Boolean disposing)
    {
        ReleaseNative();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public unsafe NativeOtPointer op_Assign(AtlValueA* pT)
    {
        NativeMethods.AssignAtlValueA(_t, pT);
        GC.KeepAlive(this);
        return this;
    }

    public static unsafe implicit operator Boolean(NativeOtPointer Ptr)
    {
        // True when the first eight bytes of the pointed value are nonzero; _t must not be null
        // here.
        return *(Int64*)Ptr._t != 0;
    }

    public static unsafe implicit operator AtlValueA*(NativeOtPointer Ptr)
    {
        return Ptr._t;
    }

    // Lets go of the native value; the engine owns its memory.
    private unsafe void ReleaseNative()
    {
        _t = null;
    }
}
