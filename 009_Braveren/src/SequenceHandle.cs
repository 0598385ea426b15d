/*
 * Holds one native vfcore.SequenceHandle pointer for managed code, returned by GetNativePointer
 * and op_MemberSelection and tested by the bool conversion. GetSequencePointer asks NativeModule
 * for the sequence interface of that same pointer and casts the result to INGSequence*. Dispose
 * releases the field regardless of disposing.
 */
using System;
using System.Runtime.ExceptionServices;
using vfcore;

public unsafe partial class NgSequenceHandle : CDisposableInstance, IDisposable
{
    private vfcore.SequenceHandle* _t;

    private void Destroy()
    {
        ReleaseNative();
    }

    public unsafe vfcore.SequenceHandle* GetNativePointer()
    {
        return _t;
    }

    protected unsafe vfcore.SequenceHandle* GetNativePointerInternal()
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

    public static unsafe vfcore.SequenceHandle* op_MemberSelection(NgSequenceHandle Other)
    {
        return Other._t;
    }

    public unsafe INGSequence* GetSequencePointer()
    {
        INGSequence* PW = (INGSequence*)NativeModule.GetSequenceInterface(_t);
        // Keeps this handle reachable until the native lookup on its pointer has returned.
        System.GC.KeepAlive(this);
        return PW;
    }

    public static unsafe implicit operator bool(NgSequenceHandle Other)
    {
        vfcore.SequenceHandle* PW = Other._t;
        if (PW != null && NativeModule.IsValidObject((CPRTObject*)PW))
        {
            return true;
        }
        return false;
    }
}
