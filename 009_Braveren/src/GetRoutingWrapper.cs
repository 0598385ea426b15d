/*
 * Managed wrapper for one native IGetRouting object, built around a GetResolutionHandle held in
 * _pInterface. The engine sets or changes the wrapped object through SetObject and ObjectChanged,
 * and both pass the pointer on to _SetObject. IsAssignable screens objects, IsValid asks the
 * handle, and Dispose releases the handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using vfcore;

public unsafe partial class GetRoutingWrapper : IRTObjectWrapper, IDisposable
{
    protected readonly GetResolutionHandle _pInterface;

    protected int _threadId;

    public virtual unsafe void SetObject(ChannelHandle* pObj)
    {
        _SetObject(pObj);
    }

    public virtual unsafe void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        // The class name and change type are looked up only when this trace level is on, so the
        // native calls cost nothing otherwise. customChangeInfos is not read.
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 14u))
        {
            object[] args = new object[2];
            CRTObject* PW = NativeModule.GetRTObject((CPRTObject*)pObj);
            args[0] = NativeModule.GetClassName(PW);
            args[1] = (int)ctype;
            Braveren.AppFramework.DebugLog.Traceln(341u, 14u, "  " + ("rtiBase<class IGetRouting>::ObjectChanged" + "Class: {0}, ChangeType: {1}"), args);
        }
        _SetObject(pObj);
        // Keeps this wrapper reachable until _SetObject has returned.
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

    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }
}
