/*
 * Wraps a raw AtlValueB pointer: op_Assign passes it with the source to a native assign call, the
 * implicit conversion returns it, and disposal clears it without freeing.
 */
using System;
using System.Runtime.ExceptionServices;

public partial class NativeOuPointer : CDisposableInstance, IDisposable
{
    private unsafe AtlValueB* _t;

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

    public unsafe NativeOuPointer op_Assign(AtlValueB* pT)
    {
        NativeMethods.AssignAtlValueB(_t, pT);
        // Keeps the wrapper from being collected before the native call has finished with its
        // pointer.
        GC.KeepAlive(this);
        return this;
    }

    public static unsafe implicit operator AtlValueB*(NativeOuPointer Ptr)
    {
        return Ptr._t;
    }

    // Lets go of the native value; the engine owns its memory.
    private unsafe void ReleaseNative()
    {
        _t = null;
    }
}
