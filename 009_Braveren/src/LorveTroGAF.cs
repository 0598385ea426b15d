/*
 * Declares the managed contracts for object creation, document access, change notification, status
 * polling, media-lock queries and wrapper binding. Several members take raw pointers to native
 * types such as CPNGObject and ChannelHandle, so those members can only be declared, implemented
 * or called in an unsafe context. No implementations appear here, so the signatures are the whole
 * contract.
 */
using System;
using System.Runtime.InteropServices;

#pragma warning disable 1591

public interface ICompileClipCreator
{
    /// <summary>
    /// Takes and returns raw pointers, which the garbage collector neither tracks nor moves, so the
    /// caller has to keep the pointed-to objects valid for the whole call.
    /// </summary>
    unsafe CPNGObject* CreateCompileClip(
        CPNGObject* p0, 
        CPNGObject* obj,
        vfcore.mtime* tMI, 
        vfcore.mtime* tMO, 
        vfcore.mtime* tPosition);
}

public interface IDisposableInstance
{
    ulong Index { get; set; }
}

public interface IDocumentInstance
{
    Braveren.TaltaNia.IObjectSnapshot GetObject(Braveren.TaltaNia.ID objectId);

    void Invalidate();

    ngObject GetNGObject(Braveren.TaltaNia.ID objectId);

    uint DocumentId { get; }

    uint InstanceId { get; }

    uint DocumentVersion { get; }
}

public interface IExternalInterface
{
    void Invalidate();

    ulong Index { get; set; }
}

public interface IMediaLockedCallback
{
    /// <summary>
    /// MarshalAs U1 sends the result across interop as one byte instead of the default four-byte
    /// BOOL. Because permission is passed by ref, an implementer can hand back a value in it
    /// separately from the return value.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    bool MediaLocked(Guid guidMedia, string featureName, string featureUsage, ref bool permission);
}

public interface INotificationClient
{
    uint DocumentId { get; }

    void NotifyChanged(uint version, Braveren.TaltaNia.DocumentChangeType type, System.Collections.Generic.List<Braveren.TaltaNia.ObjectChangedInfo> changeList);

    void NotifyStored(uint version);
}

/// <summary>
/// Inherits IRTObjectWrapper, so any implementer must also provide ObjectChanged, IsAssignable and
/// SetObject, in addition to the Changed event.
/// </summary>
public interface INotifyingRTObjectWrapper : IRTObjectWrapper
{
    ExplicitWeakEvent<RTObjectWrapperEventArgs> Changed { get; }
}

public interface IObjectChangedCallback
{
    [return: MarshalAs(UnmanagedType.U1)]
    unsafe bool ObjectChangedCallback(uint* plzObjPath, CPNGObject* cpObject, eObjectChangeType ctype);
}

public interface IPlayeeCreator
{
    [return: MarshalAs(UnmanagedType.U1)]
    bool CanHandle(ngObject @object);

    CPlayee Create(NGID id);
}

public interface IPollee
{
    System.Threading.WaitHandle NeedStatusPollEvent { get; }

    [return: MarshalAs(UnmanagedType.U1)]
    bool StartPoll();

    [return: MarshalAs(UnmanagedType.U1)]
    bool FinishPoll();
}

public interface IRTObjectWrapper
{
    unsafe void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, System.Collections.Generic.List<object> customChangeInfos);

    [return: MarshalAs(UnmanagedType.U1)]
    unsafe bool IsAssignable(ChannelHandle* pObj);

    unsafe void SetObject(ChannelHandle* pObj);
}

public interface ITitlerNotificationClient
{
    void NotifyChanged(System.Collections.Generic.List<Braveren.TaltaNia.TitleChangedInfo> changeList);
}
