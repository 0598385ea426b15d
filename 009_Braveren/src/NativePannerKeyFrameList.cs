/*
 * Wraps a native pointer for a panner key frame list. Disposing only clears the pointer, so every
 * accessor returns null afterwards.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using vfcore;

public partial class NativePannerKeyFrameList : CDisposableInstance, IDisposable
{
    private unsafe NotifierHandle* _t;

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

    [SpecialName]
    public static unsafe NotifierHandle* op_MemberSelection(NativePannerKeyFrameList Other)
    {
        return Other._t;
    }

    public unsafe NotifierHandle* GetHandle()
    {
        return _t;
    }

    protected unsafe NotifierHandle* GetProtectedHandle()
    {
        return _t;
    }

    // Lets go of the native object; the engine owns its memory.
    private unsafe void ReleaseNative()
    {
        _t = null;
    }
}
