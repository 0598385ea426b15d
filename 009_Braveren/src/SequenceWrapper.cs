/*
 * Managed wrapper for one native INGSequence, holding an NgSequenceHandle in _pInterface. Objects
 * arrive via SetObject or ObjectChanged and are forwarded to _SetObject. IsAssignable accepts only
 * non-null pointers that NativeSoundstageVariation.IsSong rejects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using vfcore;

public unsafe partial class SequenceWrapper : IRTObjectWrapper, IDisposable
{
    protected readonly NgSequenceHandle _pInterface;

    protected int _threadId;

    public virtual unsafe void SetObject(ChannelHandle* pObj)
    {
        _SetObject(pObj);
    }

    public virtual unsafe void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        // The native class-name lookup and argument boxing happen only when this trace level is
        // on. ctype is logged as an int, and customChangeInfos is ignored.
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 14u))
        {
            object[] args = new object[2];
            CRTObject* PW = NativeModule.GetRTObject((CPRTObject*)pObj);
            args[0] = NativeModule.GetClassName(PW);
            args[1] = (int)ctype;
            Braveren.AppFramework.DebugLog.Traceln(341u, 14u, "  " + ("rtiBase<class INGSequence>::ObjectChanged" + "Class: {0}, ChangeType: {1}"), args);
        }
        _SetObject(pObj);
        // Keeps this wrapper reachable until _SetObject is done.
        System.GC.KeepAlive(this);
    }

    public void EmptyHook()
    {
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            _pInterface.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        System.GC.SuppressFinalize(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsValid()
    {
        return _pInterface;
    }

    // The engine hands a wrapper only objects of its kind: a song is no sequence.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        // The null test comes first, so IsSong never sees null. For any non-null object, exactly
        // one of this test and SoundstageVariationWrapper's test passes.
        return pObj != null && !NativeSoundstageVariation.IsSong(pObj);
    }
}
