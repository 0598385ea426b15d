/*
 * Wraps one native MenuHandle pointer for managed code. Callers read the pointer through
 * GetNativePointer or op_MemberSelection and test it through the bool conversion. Dispose only
 * sets the field to null. After that, every accessor returns null and the bool conversion returns
 * false.
 */
using System;
using System.Runtime.ExceptionServices;
using vfcore;

public unsafe partial class GetResolutionHandle : CDisposableInstance, IDisposable
{
    private MenuHandle* _t;

    private void Destroy()
    {
        ReleaseNative();
    }

    public unsafe MenuHandle* GetNativePointer()
    {
        return _t;
    }

    protected unsafe MenuHandle* GetNativePointerInternal()
    {
        return _t;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        ReleaseNative();
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    public static unsafe MenuHandle* op_MemberSelection(GetResolutionHandle Other)
    {
        return Other._t;
    }

    public static unsafe implicit operator bool(GetResolutionHandle Other)
    {
        MenuHandle* PW = Other._t;
        // Both tests must pass, and a null pointer is rejected before NativeModule.IsValidObject
        // is ever called.
        if (PW != null && NativeModule.IsValidObject((CPRTObject*)PW))
        {
            return true;
        }
        return false;
    }

    // Lets go of the native object; the engine owns its memory.
    private unsafe void ReleaseNative()
    {
        _t = null;
    }
}
