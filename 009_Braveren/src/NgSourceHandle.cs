/*
 * Keeps one native TileRef pointer for managed code, exposed by GetNativePointer and
 * op_MemberSelection and checked by the bool conversion. Dispose clears the field regardless of
 * its disposing argument. After that, the accessors yield null and the conversion yields false.
 */
using System;
using System.Runtime.ExceptionServices;
using vfcore;

public unsafe partial class NgSourceHandle : CDisposableInstance, IDisposable
{
    private TileRef* _t;

    private void Destroy()
    {
        ReleaseNative();
    }

    public unsafe TileRef* GetNativePointer()
    {
        return _t;
    }

    protected unsafe TileRef* GetNativePointerInternal()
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

    public static unsafe TileRef* op_MemberSelection(NgSourceHandle Other)
    {
        return Other._t;
    }

    public static unsafe implicit operator bool(NgSourceHandle Other)
    {
        TileRef* PW = Other._t;
        // Null is screened first, so NativeModule.IsValidObject only ever receives a non-null
        // pointer.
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
