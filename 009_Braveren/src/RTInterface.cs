/*
 * Pairs native interface kinds with two managed classes: a handle that holds one raw native
 * pointer, and a wrapper that owns such a handle and disposes it when disposed explicitly. The rti
 * classes derive from the wrappers and only forward their constructors. A change reported through
 * a wrapper's ObjectChanged can emit a trace with the class name and change type, then rebinds
 * through _SetObject and keeps the wrapper alive until that call ends. Where a wrapper exposes
 * IsValid, validity comes from the handle's bool conversion, which tests the pointer for null
 * before asking the native object.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using vfcore;

//-------------------------------
//-------. rtiCompile  ---------------
//-------------------------------

public unsafe partial class CompileHandle : CDisposableInstance, IDisposable
{
    /// <summary>
    /// Raw native pointer this handle exposes; the getters return it as is, and only the bool
    /// conversion treats null as unusable.
    /// </summary>
    private VectorPair* _t;

    /// <summary>
    /// Returns the pointer with no check, so a caller needing a live native object should test the
    /// handle as a bool first.
    /// </summary>
    public VectorPair* GetNative()
    {
        return _t;
    }
    /// <summary>
    /// Yields the same pointer as GetNative, but only to this class and its subclasses.
    /// </summary>
    protected VectorPair* GetNativeInternal()
    {
        return _t;
    }
    /// <summary>
    /// Calls nlv whatever the disposing flag, so a call with false does the same as one with true.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        nlv();
    }
    /// <summary>
    /// Disposes with disposing set to true, then asks the garbage collector not to finalize this
    /// object, so finalization cannot repeat the step.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// True only when the pointer is set and the native object, read as a CPRTObject, reports
    /// IsValid; the &amp;&amp; short-circuits, so a null pointer gives false without being
    /// dereferenced.
    /// </summary>
    public static implicit operator bool(CompileHandle other)
    {
        VectorPair* t = other._t;
        return t != null && ((CPRTObject*)t)->IsValid();
    }
}

public unsafe partial class CompileWrapper : IRTObjectWrapper, IDisposable
{
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        // Only null is refused here; the kind of object behind a non-null pointer is not checked.
        return pObj != null;
    }

    /// <summary>
    /// Owned handle: readonly, so it is assigned only during construction, and the explicit Dispose
    /// disposes it.
    /// </summary>
    protected readonly CompileHandle _pInterface;
    protected int _threadId;

    /// <summary>
    /// Rebinds through _SetObject, the same step ObjectChanged ends with.
    /// </summary>
    public virtual void SetObject(ChannelHandle* pObj)
    {
        _SetObject(pObj);
    }
    public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        // The trace is built only when ResDebug reports level (341, 14) active, so the class name
        // lookup, string concatenation and argument array are skipped otherwise.
        if (ResDebug.Is_wPrintf_User_Level_Active(341, 14))
        {
            // Reading the class name dereferences pObj as a CPRTObject, which happens only on this
            // traced path.
            CRTObject* rto = ((CPRTObject*)pObj)->Get();
            // Placeholder {0} takes the class name and {1} the change type cast to int, so a
            // change type with value 3 prints as 3 rather than by name.
            DebugLog.Traceln(341, 14, "  " + "rtiBase<class IDAGCompile>::ObjectChanged" + "Class: {0}, ChangeType: {1}",
                             new object[] { rto->GetClassName(), (int)ctype });
        }
        // Rebinds whatever the change type; ctype and customChangeInfos are used only by the trace
        // above.
        _SetObject(pObj);
        // Keeps this wrapper reachable until rebinding returns, so it cannot be collected while
        // its handle is still in use.
        GC.KeepAlive(this);
    }
    public void ResetState()
    {
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // The handle is disposed only on the explicit path; with disposing false it is left
        // untouched.
        if (disposing)
        {
            ((IDisposable)_pInterface).Dispose();
        }
    }
    public void Dispose()
    {
        // Disposes explicitly, then suppresses finalization so the step is not repeated later.
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

public unsafe class rtiCompile : CompileWrapper
{
    /// <summary>
    /// Passes pObj on to the CompileWrapper constructor; the class adds no members of its own.
    /// </summary>
    public rtiCompile(ChannelHandle* pObj) : base(pObj) { }
    public rtiCompile() { }
}

//-------------------------------
//-------. rtiCorrections  ---------------
//-------------------------------

public unsafe partial class CorrectionsHandle : CDisposableInstance, IDisposable
{
    /// <summary>
    /// Native pointer for this kind; a null value makes the handle convert to false.
    /// </summary>
    private PointPair* _t;

    public PointPair* GetNative()
    {
        return _t;
    }
    protected PointPair* GetNativeInternal()
    {
        return _t;
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Runs nly whether disposing is true or false.
        nly();
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Returns the same pointer as GetNative under the member-selection operator name, again
    /// without any validity check.
    /// </summary>
    [SpecialName]
    public static PointPair* op_MemberSelection(CorrectionsHandle other)
    {
        return other._t;
    }
    public static implicit operator bool(CorrectionsHandle other)
    {
        // Copies the field before testing it; null short-circuits to false, otherwise the native
        // object's IsValid decides.
        PointPair* t = other._t;
        return t != null && ((CPRTObject*)t)->IsValid();
    }
}

public unsafe partial class CorrectionsWrapper : IRTObjectWrapper, IDisposable
{
    /// <summary>
    /// Disposed by this wrapper's explicit Dispose; IsValid asks it for validity.
    /// </summary>
    protected readonly CorrectionsHandle _pInterface;
    protected int _threadId;

    public virtual void SetObject(ChannelHandle* pObj)
    {
        _SetObject(pObj);
    }
    public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        // Same trace gate as the other wrappers; nothing is formatted unless level (341, 14) is
        // active.
        if (ResDebug.Is_wPrintf_User_Level_Active(341, 14))
        {
            CRTObject* rto = ((CPRTObject*)pObj)->Get();
            DebugLog.Traceln(341, 14, "  " + "rtiBase<class ICorrections>::ObjectChanged" + "Class: {0}, ChangeType: {1}",
                             new object[] { rto->GetClassName(), (int)ctype });
        }
        // Rebinding follows the trace and does not depend on ctype or customChangeInfos.
        _SetObject(pObj);
        // Holds this wrapper alive until _SetObject has returned.
        GC.KeepAlive(this);
    }
    public void ResetState()
    {
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // With disposing false nothing is released here.
        if (disposing)
        {
            ((IDisposable)_pInterface).Dispose();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Goes through the handle's implicit bool conversion, so it is false when the pointer is null
    /// or the native object reports itself invalid.
    /// </summary>
    public bool IsValid()
    {
        return _pInterface;
    }

    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        // Non-null is the sole test; the object's class is not inspected.
        return pObj != null;
    }
}

public unsafe class rtiCorrections : CorrectionsWrapper
{
    /// <summary>
    /// Forwards pObj to the CorrectionsWrapper constructor; the parameterless form forwards
    /// nothing.
    /// </summary>
    public rtiCorrections(ChannelHandle* pObj) : base(pObj) { }
    public rtiCorrections() { }
}

//-------------------------------
//-------. rtiCorrectionsUI  ---------------
//-------------------------------

public unsafe partial class CorrectionsUIHandle : CDisposableInstance, IDisposable
{
    /// <summary>
    /// Native pointer for this kind; read directly by both getters, op_MemberSelection and the bool
    /// conversion.
    /// </summary>
    private RectPair* _t;

    public RectPair* GetNative()
    {
        return _t;
    }
    protected RectPair* GetNativeInternal()
    {
        return _t;
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // nmb runs regardless of disposing.
        nmb();
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Unchecked access to the raw pointer, equal to GetNative.
    /// </summary>
    [SpecialName]
    public static RectPair* op_MemberSelection(CorrectionsUIHandle other)
    {
        return other._t;
    }
    public static implicit operator bool(CorrectionsUIHandle other)
    {
        // Null gives false before the cast; only a non-null pointer is asked IsValid.
        RectPair* t = other._t;
        return t != null && ((CPRTObject*)t)->IsValid();
    }
}

public unsafe partial class CorrectionsUIWrapper : IRTObjectWrapper, IDisposable
{
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// Owned handle, disposed when this wrapper is disposed explicitly.
    /// </summary>
    protected readonly CorrectionsUIHandle _pInterface;
    protected int _threadId;

    public virtual void SetObject(ChannelHandle* pObj)
    {
        _SetObject(pObj);
    }
    public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        // Trace gated on ResDebug so the class name is fetched only when level (341, 14) is on.
        if (ResDebug.Is_wPrintf_User_Level_Active(341, 14))
        {
            CRTObject* rto = ((CPRTObject*)pObj)->Get();
            DebugLog.Traceln(341, 14, "  " + "rtiBase<class ICorrectionsUI>::ObjectChanged" + "Class: {0}, ChangeType: {1}",
                             new object[] { rto->GetClassName(), (int)ctype });
        }
        // Rebinds to pObj for every change type.
        _SetObject(pObj);
        // Keeps the wrapper reachable through the rebinding call.
        GC.KeepAlive(this);
    }
    public void ResetState()
    {
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Releases the handle only when disposing is true.
        if (disposing)
        {
            ((IDisposable)_pInterface).Dispose();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    public bool IsValid()
    {
        // Validity as the handle's bool conversion defines it: non-null pointer and IsValid true.
        return _pInterface;
    }
}

public unsafe class rtiCorrectionsUI : CorrectionsUIWrapper
{
    /// <summary>
    /// Forwards pObj unchanged to the base constructor.
    /// </summary>
    public rtiCorrectionsUI(ChannelHandle* pObj) : base(pObj) { }
    public rtiCorrectionsUI() { }
}

//-------------------------------
//-------. rtiEffect  ---------------
//-------------------------------

public unsafe partial class FilterHandle : CDisposableInstance, IDisposable
{
    /// <summary>
    /// Pointer backing this handle; null means the handle converts to false.
    /// </summary>
    private BoundsPair* _t;

    public BoundsPair* GetNative()
    {
        return _t;
    }
    protected BoundsPair* GetNativeInternal()
    {
        return _t;
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // nme runs regardless of disposing.
        nme();
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    public static implicit operator bool(FilterHandle other)
    {
        // A null pointer gives false without calling IsValid; a non-null one is read as CPRTObject
        // and asked.
        BoundsPair* t = other._t;
        return t != null && ((CPRTObject*)t)->IsValid();
    }
}

public unsafe partial class FilterWrapper : IRTObjectWrapper, IDisposable
{
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// Readonly handle owned by this wrapper and disposed on explicit disposal.
    /// </summary>
    protected readonly FilterHandle _pInterface;
    protected int _threadId;

    public virtual void SetObject(ChannelHandle* pObj)
    {
        _SetObject(pObj);
    }
    public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        // Trace only at active level (341, 14); the fixed prefix in the message identifies this
        // wrapper in the log.
        if (ResDebug.Is_wPrintf_User_Level_Active(341, 14))
        {
            CRTObject* rto = ((CPRTObject*)pObj)->Get();
            DebugLog.Traceln(341, 14, "  " + "rtiBase<class INGFilter>::ObjectChanged" + "Class: {0}, ChangeType: {1}",
                             new object[] { rto->GetClassName(), (int)ctype });
        }
        // Rebinding happens for every change type, after the optional trace.
        _SetObject(pObj);
        // KeepAlive stops collection of this wrapper before _SetObject returns.
        GC.KeepAlive(this);
    }
    public void ResetState()
    {
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // Explicit disposal only; disposing false releases nothing.
        if (disposing)
        {
            ((IDisposable)_pInterface).Dispose();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    public bool IsValid()
    {
        // False for a null pointer or a native object reporting itself invalid.
        return _pInterface;
    }
}

public unsafe class rtiEffect : FilterWrapper
{
    /// <summary>
    /// Forwards pObj to the FilterWrapper constructor.
    /// </summary>
    public rtiEffect(ChannelHandle* pObj) : base(pObj) { }
    public rtiEffect() { }
}

//-------------------------------
//-------. rtiExternalMedia  ---------------
//-------------------------------

public unsafe partial class ExternalMediaHandle : CDisposableInstance, IDisposable
{
    /// <summary>
    /// Native pointer for this kind, returned unchecked by GetNative and op_MemberSelection.
    /// </summary>
    private SizePair* _t;

    public SizePair* GetNative()
    {
        return _t;
    }
    protected SizePair* GetNativeInternal()
    {
        return _t;
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // nmh runs regardless of disposing.
        nmh();
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    [SpecialName]
    public static SizePair* op_MemberSelection(ExternalMediaHandle other)
    {
        return other._t;
    }
    public static implicit operator bool(ExternalMediaHandle other)
    {
        // Short-circuits on null; otherwise IsValid on the pointer read as CPRTObject decides.
        SizePair* t = other._t;
        return t != null && ((CPRTObject*)t)->IsValid();
    }
}

public unsafe partial class ExternalMediaWrapper : IRTObjectWrapper, IDisposable
{
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// Handle this wrapper disposes when disposed explicitly.
    /// </summary>
    protected readonly ExternalMediaHandle _pInterface;
    protected int _threadId;

    public virtual void SetObject(ChannelHandle* pObj)
    {
        _SetObject(pObj);
    }
    public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        // Trace is skipped unless level (341, 14) is active.
        if (ResDebug.Is_wPrintf_User_Level_Active(341, 14))
        {
            CRTObject* rto = ((CPRTObject*)pObj)->Get();
            DebugLog.Traceln(341, 14, "  " + "rtiBase<class IExternalMedia>::ObjectChanged" + "Class: {0}, ChangeType: {1}",
                             new object[] { rto->GetClassName(), (int)ctype });
        }
        // Rebinds to pObj whatever ctype says.
        _SetObject(pObj);
        // Keeps this wrapper alive across the rebinding.
        GC.KeepAlive(this);
    }
    public void ResetState()
    {
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ((IDisposable)_pInterface).Dispose();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    public bool IsValid()
    {
        // Uses the handle's bool conversion.
        return _pInterface;
    }
}

public unsafe class rtiExternalMedia : ExternalMediaWrapper
{
    public rtiExternalMedia(ChannelHandle* pObj) : base(pObj) { }
    public rtiExternalMedia() { }
}

//-------------------------------
//-------. rtiMultiCamExternalMedia  ---------------
//-------------------------------

public unsafe partial class MultiCamExternalMediaHandle : CDisposableInstance, IDisposable
{
    /// <summary>
    /// Pointer returned unchecked by both getters and op_MemberSelection.
    /// </summary>
    private PacketHeader* _t;

    public PacketHeader* GetNative()
    {
        return _t;
    }
    protected PacketHeader* GetNativeInternal()
    {
        return _t;
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // nmk runs regardless of disposing.
        nmk();
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    [SpecialName]
    public static PacketHeader* op_MemberSelection(MultiCamExternalMediaHandle other)
    {
        return other._t;
    }
}

public unsafe partial class MultiCamExternalMediaWrapper : IRTObjectWrapper, IDisposable
{
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// Owned handle, disposed on explicit disposal.
    /// </summary>
    protected readonly MultiCamExternalMediaHandle _pInterface;
    protected int _threadId;

    public virtual void SetObject(ChannelHandle* pObj)
    {
        _SetObject(pObj);
    }
    public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(341, 14))
        {
            CRTObject* rto = ((CPRTObject*)pObj)->Get();
            DebugLog.Traceln(341, 14, "  " + "rtiBase<class IMultiCamExternalMedia>::ObjectChanged" + "Class: {0}, ChangeType: {1}",
                             new object[] { rto->GetClassName(), (int)ctype });
        }
        // Rebinds for every change type.
        _SetObject(pObj);
        // Keeps this wrapper reachable until rebinding completes.
        GC.KeepAlive(this);
    }
    public void ResetState()
    {
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ((IDisposable)_pInterface).Dispose();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}

public unsafe class rtiMultiCamExternalMedia : MultiCamExternalMediaWrapper
{
    public rtiMultiCamExternalMedia(ChannelHandle* pObj) : base(pObj) { }
    public rtiMultiCamExternalMedia() { }
}

//-------------------------------
//-------. rtiGetCategories  ---------------
//-------------------------------

public unsafe partial class CategoriesHandle : CDisposableInstance, IDisposable
{
    /// <summary>
    /// Native pointer for this kind; null converts the handle to false.
    /// </summary>
    private BrushHandle* _t;

    public BrushHandle* GetNative()
    {
        return _t;
    }
    protected BrushHandle* GetNativeInternal()
    {
        return _t;
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // nmn runs regardless of disposing.
        nmn();
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    [SpecialName]
    public static BrushHandle* op_MemberSelection(CategoriesHandle other)
    {
        return other._t;
    }
    public static implicit operator bool(CategoriesHandle other)
    {
        // IsValid is consulted only for a non-null pointer.
        BrushHandle* t = other._t;
        return t != null && ((CPRTObject*)t)->IsValid();
    }
}

public unsafe partial class CategoriesWrapper : IRTObjectWrapper, IDisposable
{
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// Owned handle; disposed on explicit disposal, queried by IsValid.
    /// </summary>
    protected readonly CategoriesHandle _pInterface;
    protected int _threadId;

    public virtual void SetObject(ChannelHandle* pObj)
    {
        _SetObject(pObj);
    }
    public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(341, 14))
        {
            CRTObject* rto = ((CPRTObject*)pObj)->Get();
            DebugLog.Traceln(341, 14, "  " + "rtiBase<class IGetCategories>::ObjectChanged" + "Class: {0}, ChangeType: {1}",
                             new object[] { rto->GetClassName(), (int)ctype });
        }
        // Rebinds regardless of ctype.
        _SetObject(pObj);
        GC.KeepAlive(this);
    }
    public void ResetState()
    {
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ((IDisposable)_pInterface).Dispose();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    public bool IsValid()
    {
        return _pInterface;
    }
}

public unsafe class rtiGetCategories : CategoriesWrapper
{
    public rtiGetCategories(ChannelHandle* pObj) : base(pObj) { }
    public rtiGetCategories() { }
}

//-------------------------------
//-------. rtiGetResolution  ---------------
//-------------------------------

public unsafe partial class ResolutionHandle : CDisposableInstance, IDisposable
{
    /// <summary>
    /// Native pointer for this kind; null converts the handle to false.
    /// </summary>
    private CursorHandle* _t;

    public CursorHandle* GetNative()
    {
        return _t;
    }
    protected CursorHandle* GetNativeInternal()
    {
        return _t;
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        // nmq runs regardless of disposing.
        nmq();
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    [SpecialName]
    public static CursorHandle* op_MemberSelection(ResolutionHandle other)
    {
        return other._t;
    }
    public static implicit operator bool(ResolutionHandle other)
    {
        // Null short-circuits to false; otherwise IsValid decides.
        CursorHandle* t = other._t;
        return t != null && ((CPRTObject*)t)->IsValid();
    }
}

public unsafe partial class ResolutionWrapper : IRTObjectWrapper, IDisposable
{
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// Owned handle, disposed explicitly, read by IsValid.
    /// </summary>
    protected readonly ResolutionHandle _pInterface;
    protected int _threadId;

    public virtual void SetObject(ChannelHandle* pObj)
    {
        _SetObject(pObj);
    }
    public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(341, 14))
        {
            CRTObject* rto = ((CPRTObject*)pObj)->Get();
            DebugLog.Traceln(341, 14, "  " + "rtiBase<class IGetResolution>::ObjectChanged" + "Class: {0}, ChangeType: {1}",
                             new object[] { rto->GetClassName(), (int)ctype });
        }
        _SetObject(pObj);
        // KeepAlive holds the wrapper until rebinding returns.
        GC.KeepAlive(this);
    }
    public void ResetState()
    {
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            ((IDisposable)_pInterface).Dispose();
        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    public bool IsValid()
    {
        // Reports the handle's bool conversion: false for a null pointer or an invalid native
        // object.
        return _pInterface;
    }
}
