public partial class InputListWrapper : IRTObjectWrapper, System.IDisposable {
    /// <summary>
    /// Handle this wrapper owns. IsValid asks it for its bool conversion and Dispose(true) disposes
    /// it. Being readonly, it can only be assigned during construction.
    /// </summary>
    protected readonly ObjectHandle2 _pInterface;
    protected int _threadId;
    /// <summary>
    /// Rebinds the wrapper to a new native object through _SetObject. This is the same step
    /// ObjectChanged ends with, but without the trace and without the KeepAlive.
    /// </summary>
    public virtual unsafe void SetObject(vfcore.ChannelHandle* pObj) {
        _SetObject(pObj);
    }
    /// <summary>
    /// Called with the changed native object. When tracing is on it logs the object's runtime class
    /// name and the change type, then it rebinds through _SetObject. ctype only feeds the trace,
    /// and customChangeInfos is not read here.
    /// </summary>
    public virtual unsafe void ObjectChanged(vfcore.ChannelHandle* pObj, eObjectChangeType ctype, System.Collections.Generic.List<object> customChangeInfos) {
        // The native class-name lookup below runs only when this trace level is active, so with
        // tracing off the handler does no extra native calls. The check and Traceln pass the same
        // pair of values, and the two must change together to keep the gate matching the message.
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 14u)) {
            object[] args = new object[2];
            // The channel pointer is cast to CPRTObject* because GetRTObject takes that type. Its
            // result feeds GetClassName for argument {0}.
            vfcore.CRTObject* rtObject = NativeModule.GetRTObject((vfcore.CPRTObject*)pObj);
            args[0] = NativeModule.GetClassName(rtObject);
            // Cast to int so the trace prints the numeric value of the change type rather than the
            // member name a boxed enum would format as.
            args[1] = (int)ctype;
            // {0} takes the class name and {1} the numeric change type from args. The prefix names
            // the wrapped interface so log lines from the different wrappers can be told apart.
            Braveren.AppFramework.DebugLog.Traceln(341u, 14u, string.Concat(string.Concat("  ", "rtiBase<class IEWP>::ObjectChanged"), "Class: {0}, ChangeType: {1}"), args);
        }
        // Runs after the trace, so the logged class name is that of the incoming object. It runs
        // whether or not tracing is on.
        _SetObject(pObj);
        // Keeps this wrapper reachable until after _SetObject returns, so the garbage collector
        // cannot treat it as unreachable while the rebinding is still in progress.
        System.GC.KeepAlive(this);
    }
    public void DoNothingInputList() {
    }
    /// <summary>
    /// Standard dispose pattern: only the disposing path touches _pInterface, because on a
    /// finalizer path that managed handle may already have been finalized itself, and the handle's
    /// own finalizer then does its release.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            _pInterface.Dispose();
        }
    }
    /// <summary>
    /// Runs the disposing path first, then suppresses finalization so the object is not queued for
    /// a second, finalizer-driven cleanup.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    /// <summary>
    /// True when _pInterface converts to true under the bool conversion ObjectHandle2 defines. This
    /// wrapper adds no check of its own.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool IsValid() {
        return (bool)_pInterface;
    }

    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        // Only a null pointer is rejected. Any non-null pointer returns true without the object's
        // type being looked at.
        return pObj != null;
    }
}
/// <summary>
/// Concrete wrapper type. Both constructors only chain to the base class, and the pointer form
/// passes pObj on unchanged.
/// </summary>
public class rtiInputList : InputListWrapper {
    public unsafe rtiInputList(vfcore.ChannelHandle* pObj) : base(pObj) {
    }
    public rtiInputList() {
    }
}
public partial class GetDescriptionHandle : CDisposableInstance, System.IDisposable {
    /// <summary>
    /// Raw native pointer the handle wraps. GetHandle, GetHandleForDerived and op_MemberSelection
    /// all return it as stored, and only the bool conversion checks it.
    /// </summary>
    private unsafe vfcore.IconHandle* nativePointer;
    /// <summary>
    /// Releases through ReleaseHandle, the same call both Dispose paths make.
    /// </summary>
    private void DestroyHandle() {
        ReleaseHandle();
    }
    public unsafe vfcore.IconHandle* GetHandle() {
        return nativePointer;
    }
    protected unsafe vfcore.IconHandle* GetHandleForDerived() {
        return nativePointer;
    }
    /// <summary>
    /// Finalizer path. Because Dispose(bool) ignores its flag, the native release still happens
    /// when the owner never called Dispose.
    /// </summary>
    ~GetDescriptionHandle() {
        Dispose(false);
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        // The flag is ignored: disposing and finalizing both call ReleaseHandle, since the native
        // side needs releasing on either path and no other managed members are touched here.
        ReleaseHandle();
    }
    /// <summary>
    /// SuppressFinalize comes after the release, so the finalizer will not call ReleaseHandle a
    /// second time on an already disposed handle.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe implicit operator bool(GetDescriptionHandle Other) {
        vfcore.IconHandle* pointer = Other.nativePointer;
        // Cast to CPRTObject* because IsObjectValid takes that type.
        if (pointer != null && NativeModule.IsObjectValid((vfcore.CPRTObject*)pointer)) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// SpecialName and the op_MemberSelection name mark this as the -&gt; operator for languages
    /// that map that name. From C# it is an ordinary static call, and it returns the stored pointer
    /// without any validity check.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe vfcore.IconHandle* op_MemberSelection(GetDescriptionHandle Other) {
        return Other.nativePointer;
    }
}
public partial class GetDescriptionWrapper : IRTObjectWrapper, System.IDisposable {
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        // Null is rejected and any non-null pointer is accepted.
        return pObj != null;
    }

    /// <summary>
    /// Typed as GetDescriptionHandle, so IsValid below runs that handle's bool conversion. A null
    /// pointer gives false without any native call, and a non-null one gives whatever IsObjectValid
    /// returns.
    /// </summary>
    protected readonly GetDescriptionHandle _pInterface;
    protected int _threadId;
    public virtual unsafe void SetObject(vfcore.ChannelHandle* pObj) {
        _SetObject(pObj);
    }
    /// <summary>
    /// Same trace-then-rebind sequence as the input-list wrapper. The trace prefix names
    /// IGetDescription.
    /// </summary>
    public virtual unsafe void ObjectChanged(vfcore.ChannelHandle* pObj, eObjectChangeType ctype, System.Collections.Generic.List<object> customChangeInfos) {
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 14u)) {
            object[] args = new object[2];
            vfcore.CRTObject* rtObject = NativeModule.GetRTObject((vfcore.CPRTObject*)pObj);
            args[0] = NativeModule.GetClassName(rtObject);
            args[1] = (int)ctype;
            Braveren.AppFramework.DebugLog.Traceln(341u, 14u, string.Concat(string.Concat("  ", "rtiBase<class IGetDescription>::ObjectChanged"), "Class: {0}, ChangeType: {1}"), args);
        }
        _SetObject(pObj);
        // Keeps the wrapper reachable until _SetObject has returned, for the same reason as in the
        // other wrappers.
        System.GC.KeepAlive(this);
    }
    public void DoNothingGetDescription() {
    }
    /// <summary>
    /// Disposing releases the owned GetDescriptionHandle immediately through its Dispose, which
    /// calls ReleaseHandle and suppresses the handle's finalizer. Without disposing, the handle's
    /// own finalizer performs the release later.
    /// </summary>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            _pInterface.Dispose();
        }
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Trace: a null handle pointer gives false at once. A non-null pointer that IsObjectValid
    /// rejects also gives false. Only a pointer that passes both checks yields true.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool IsValid() {
        return (bool)_pInterface;
    }
}
/// <summary>
/// Both constructors chain to GetDescriptionWrapper without adding state.
/// </summary>
public class rtiGetDescription : GetDescriptionWrapper {
    public unsafe rtiGetDescription(vfcore.ChannelHandle* pObj) : base(pObj) {
    }
    public rtiGetDescription() {
    }
}
public partial class MotionTrackHandle : CDisposableInstance, System.IDisposable {
    /// <summary>
    /// SpriteHandle* pointer. It is cast to CPRTObject* for the validity check, as in the other
    /// handles.
    /// </summary>
    private unsafe vfcore.SpriteHandle* nativePointer;
    private void DestroyHandle() {
        ReleaseHandle();
    }
    public unsafe vfcore.SpriteHandle* GetHandle() {
        return nativePointer;
    }
    protected unsafe vfcore.SpriteHandle* GetHandleForDerived() {
        return nativePointer;
    }
    /// <summary>
    /// Dispose(false) still reaches ReleaseHandle, so an undisposed handle is released when
    /// finalized.
    /// </summary>
    ~MotionTrackHandle() {
        Dispose(false);
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        ReleaseHandle();
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe implicit operator bool(MotionTrackHandle Other) {
        // The field is read once into a local, so the null test and IsObjectValid both see the
        // same value.
        vfcore.SpriteHandle* pointer = Other.nativePointer;
        if (pointer != null && NativeModule.IsObjectValid((vfcore.CPRTObject*)pointer)) {
            return true;
        }
        return false;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe vfcore.SpriteHandle* op_MemberSelection(MotionTrackHandle Other) {
        return Other.nativePointer;
    }
}
public partial class MotionTrackWrapper : IRTObjectWrapper, System.IDisposable {
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// IsValid converts this MotionTrackHandle to bool, so it runs the null and IsObjectValid
    /// checks on the SpriteHandle pointer.
    /// </summary>
    protected readonly MotionTrackHandle _pInterface;
    protected int _threadId;
    public virtual unsafe void SetObject(vfcore.ChannelHandle* pObj) {
        _SetObject(pObj);
    }
    public virtual unsafe void ObjectChanged(vfcore.ChannelHandle* pObj, eObjectChangeType ctype, System.Collections.Generic.List<object> customChangeInfos) {
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 14u)) {
            object[] args = new object[2];
            vfcore.CRTObject* rtObject = NativeModule.GetRTObject((vfcore.CPRTObject*)pObj);
            args[0] = NativeModule.GetClassName(rtObject);
            args[1] = (int)ctype;
            // The prefix names INGMotionTrack; the format and arguments match the other wrappers.
            Braveren.AppFramework.DebugLog.Traceln(341u, 14u, string.Concat(string.Concat("  ", "rtiBase<class INGMotionTrack>::ObjectChanged"), "Class: {0}, ChangeType: {1}"), args);
        }
        _SetObject(pObj);
        System.GC.KeepAlive(this);
    }
    public void DoNothingMotionTrack() {
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        // Only the disposing path touches the managed handle. The handle's own finalizer covers
        // the other case.
        if (disposing) {
            _pInterface.Dispose();
        }
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool IsValid() {
        return (bool)_pInterface;
    }
}
/// <summary>
/// Both constructors chain to MotionTrackWrapper without adding state.
/// </summary>
public class rtiMotionTrack : MotionTrackWrapper {
    public unsafe rtiMotionTrack(vfcore.ChannelHandle* pObj) : base(pObj) {
    }
    public rtiMotionTrack() {
    }
}
public partial class PlaceHolderHandle : CDisposableInstance, System.IDisposable {
    /// <summary>
    /// VoiceHandle* pointer, returned unchecked by the accessors and checked only by the bool
    /// conversion below.
    /// </summary>
    private unsafe vfcore.VoiceHandle* nativePointer;
    private void DestroyHandle() {
        ReleaseHandle();
    }
    public unsafe vfcore.VoiceHandle* GetHandle() {
        return nativePointer;
    }
    protected unsafe vfcore.VoiceHandle* GetHandleForDerived() {
        return nativePointer;
    }
    ~PlaceHolderHandle() {
        Dispose(false);
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        ReleaseHandle();
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe vfcore.VoiceHandle* op_MemberSelection(PlaceHolderHandle Other) {
        return Other.nativePointer;
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe implicit operator bool(PlaceHolderHandle Other) {
        vfcore.VoiceHandle* pointer = Other.nativePointer;
        if (pointer != null && NativeModule.IsObjectValid((vfcore.CPRTObject*)pointer)) {
            return true;
        }
        return false;
    }
}
public partial class PlaceHolderWrapper : IRTObjectWrapper, System.IDisposable {
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// This wrapper has no IsValid member. Within this class, the field is used only by
    /// Dispose(true).
    /// </summary>
    protected readonly PlaceHolderHandle _pInterface;
    protected int _threadId;
    public virtual unsafe void SetObject(vfcore.ChannelHandle* pObj) {
        _SetObject(pObj);
    }
    public virtual unsafe void ObjectChanged(vfcore.ChannelHandle* pObj, eObjectChangeType ctype, System.Collections.Generic.List<object> customChangeInfos) {
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 14u)) {
            object[] args = new object[2];
            vfcore.CRTObject* rtObject = NativeModule.GetRTObject((vfcore.CPRTObject*)pObj);
            args[0] = NativeModule.GetClassName(rtObject);
            args[1] = (int)ctype;
            // The prefix names IPlaceHolder; otherwise the trace matches the other wrappers.
            Braveren.AppFramework.DebugLog.Traceln(341u, 14u, string.Concat(string.Concat("  ", "rtiBase<class IPlaceHolder>::ObjectChanged"), "Class: {0}, ChangeType: {1}"), args);
        }
        _SetObject(pObj);
        System.GC.KeepAlive(this);
    }
    public void DoNothingPlaceHolder() {
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            _pInterface.Dispose();
        }
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
/// <summary>
/// Both constructors chain to PlaceHolderWrapper without adding state.
/// </summary>
public class rtiPlaceHolder : PlaceHolderWrapper {
    public unsafe rtiPlaceHolder(vfcore.ChannelHandle* pObj) : base(pObj) {
    }
    public rtiPlaceHolder() {
    }
}
public partial class SpeedHandle : CDisposableInstance, System.IDisposable {
    /// <summary>
    /// PaletteRef* pointer. GetSpeed passes it to Module1 and the bool conversion validates it.
    /// </summary>
    private unsafe vfcore.PaletteRef* nativePointer;
    private void DestroyHandle() {
        ReleaseHandle();
    }
    public unsafe vfcore.PaletteRef* GetHandle() {
        return nativePointer;
    }
    protected unsafe vfcore.PaletteRef* GetHandleForDerived() {
        return nativePointer;
    }
    ~SpeedHandle() {
        Dispose(false);
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        ReleaseHandle();
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe implicit operator bool(SpeedHandle Other) {
        vfcore.PaletteRef* pointer = Other.nativePointer;
        if (pointer != null && NativeModule.IsObjectValid((vfcore.CPRTObject*)pointer)) {
            return true;
        }
        return false;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe vfcore.PaletteRef* op_MemberSelection(SpeedHandle Other) {
        return Other.nativePointer;
    }
    /// <summary>
    /// Asks Module1 for the speed interface behind the stored pointer. The pointer is passed
    /// without a null or validity test, so a checked result needs the bool conversion tested first.
    /// </summary>
    public unsafe INGSpeed* GetSpeed() {
        INGSpeed* speed = Module1.GetSpeedInterface(nativePointer);
        // Keeps the handle reachable until GetSpeedInterface returns. Reading nativePointer is
        // otherwise its last use, so the GC could finalize the handle mid-call and run
        // ReleaseHandle while the native call is still reading the object.
        System.GC.KeepAlive(this);
        return speed;
    }
}
public partial class SpeedWrapper : IRTObjectWrapper, System.IDisposable {
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// IsValid converts this SpeedHandle to bool, running the null and IsObjectValid checks on its
    /// PaletteRef pointer.
    /// </summary>
    protected readonly SpeedHandle _pInterface;
    protected int _threadId;
    public virtual unsafe void SetObject(vfcore.ChannelHandle* pObj) {
        _SetObject(pObj);
    }
    public virtual unsafe void ObjectChanged(vfcore.ChannelHandle* pObj, eObjectChangeType ctype, System.Collections.Generic.List<object> customChangeInfos) {
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 14u)) {
            object[] args = new object[2];
            vfcore.CRTObject* rtObject = NativeModule.GetRTObject((vfcore.CPRTObject*)pObj);
            args[0] = NativeModule.GetClassName(rtObject);
            args[1] = (int)ctype;
            // The prefix names INGSpeed; the format and arguments match the other wrappers.
            Braveren.AppFramework.DebugLog.Traceln(341u, 14u, string.Concat(string.Concat("  ", "rtiBase<class INGSpeed>::ObjectChanged"), "Class: {0}, ChangeType: {1}"), args);
        }
        _SetObject(pObj);
        System.GC.KeepAlive(this);
    }
    public void DoNothingSpeed() {
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            _pInterface.Dispose();
        }
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Example: a SpeedHandle with a null pointer makes this return false without any native call.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool IsValid() {
        return (bool)_pInterface;
    }
}
/// <summary>
/// Both constructors chain to SpeedWrapper without adding state.
/// </summary>
public class rtiSpeed : SpeedWrapper {
    public unsafe rtiSpeed(vfcore.ChannelHandle* pObj) : base(pObj) {
    }
    public rtiSpeed() {
    }
}
public partial class ColorsHandle : CDisposableInstance, System.IDisposable {
    /// <summary>
    /// MatrixCell* pointer, wrapped the same way as the other handle types.
    /// </summary>
    private unsafe vfcore.MatrixCell* nativePointer;
    private void DestroyHandle() {
        ReleaseHandle();
    }
    public unsafe vfcore.MatrixCell* GetHandle() {
        return nativePointer;
    }
    protected unsafe vfcore.MatrixCell* GetHandleForDerived() {
        return nativePointer;
    }
    ~ColorsHandle() {
        Dispose(false);
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        ReleaseHandle();
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    /// <summary>
    /// True only when the pointer is non-null and IsObjectValid accepts it.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public static unsafe implicit operator bool(ColorsHandle Other) {
        vfcore.MatrixCell* pointer = Other.nativePointer;
        if (pointer != null && NativeModule.IsObjectValid((vfcore.CPRTObject*)pointer)) {
            return true;
        }
        return false;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe vfcore.MatrixCell* op_MemberSelection(ColorsHandle Other) {
        return Other.nativePointer;
    }
}
public partial class ColorsWrapper : IRTObjectWrapper, System.IDisposable {
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// IsValid converts this ColorsHandle to bool, using the checks shown above.
    /// </summary>
    protected readonly ColorsHandle _pInterface;
    protected int _threadId;
    public virtual unsafe void SetObject(vfcore.ChannelHandle* pObj) {
        _SetObject(pObj);
    }
    public virtual unsafe void ObjectChanged(vfcore.ChannelHandle* pObj, eObjectChangeType ctype, System.Collections.Generic.List<object> customChangeInfos) {
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 14u)) {
            object[] args = new object[2];
            vfcore.CRTObject* rtObject = NativeModule.GetRTObject((vfcore.CPRTObject*)pObj);
            args[0] = NativeModule.GetClassName(rtObject);
            args[1] = (int)ctype;
            // The prefix names IColors; otherwise the trace matches the other wrappers.
            Braveren.AppFramework.DebugLog.Traceln(341u, 14u, string.Concat(string.Concat("  ", "rtiBase<class IColors>::ObjectChanged"), "Class: {0}, ChangeType: {1}"), args);
        }
        _SetObject(pObj);
        System.GC.KeepAlive(this);
    }
    public void DoNothingColors() {
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            _pInterface.Dispose();
        }
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool IsValid() {
        return (bool)_pInterface;
    }
}
/// <summary>
/// Both constructors chain to ColorsWrapper without adding state.
/// </summary>
public class rtiColors : ColorsWrapper {
    public unsafe rtiColors(vfcore.ChannelHandle* pObj) : base(pObj) {
    }
    public rtiColors() {
    }
}
public partial class FilterSourceHandle : CDisposableInstance, System.IDisposable {
    /// <summary>
    /// PenHandle* pointer.
    /// </summary>
    private unsafe vfcore.PenHandle* nativePointer;
    private void DestroyHandle() {
        ReleaseHandle();
    }
    public unsafe vfcore.PenHandle* GetHandle() {
        return nativePointer;
    }
    protected unsafe vfcore.PenHandle* GetHandleForDerived() {
        return nativePointer;
    }
    ~FilterSourceHandle() {
        Dispose(false);
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        ReleaseHandle();
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    /// <summary>
    /// This handle defines no bool conversion, so it has no built-in validity test. The pointer
    /// returned here or by GetHandle may be null.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe vfcore.PenHandle* op_MemberSelection(FilterSourceHandle Other) {
        return Other.nativePointer;
    }
}
public partial class FilterSourceWrapper : IRTObjectWrapper, System.IDisposable {
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// This wrapper has no IsValid member. The handle is only disposed here.
    /// </summary>
    protected readonly FilterSourceHandle _pInterface;
    protected int _threadId;
    public virtual unsafe void SetObject(vfcore.ChannelHandle* pObj) {
        _SetObject(pObj);
    }
    public virtual unsafe void ObjectChanged(vfcore.ChannelHandle* pObj, eObjectChangeType ctype, System.Collections.Generic.List<object> customChangeInfos) {
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 14u)) {
            object[] args = new object[2];
            vfcore.CRTObject* rtObject = NativeModule.GetRTObject((vfcore.CPRTObject*)pObj);
            args[0] = NativeModule.GetClassName(rtObject);
            args[1] = (int)ctype;
            // The prefix names IFilterSource; otherwise the trace matches the other wrappers.
            Braveren.AppFramework.DebugLog.Traceln(341u, 14u, string.Concat(string.Concat("  ", "rtiBase<class IFilterSource>::ObjectChanged"), "Class: {0}, ChangeType: {1}"), args);
        }
        _SetObject(pObj);
        System.GC.KeepAlive(this);
    }
    public void DoNothingFilterSource() {
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            _pInterface.Dispose();
        }
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
/// <summary>
/// Concrete subclass of FilterSourceWrapper. Both constructors chain to it without adding state.
/// </summary>
public class rtiEffectSource : FilterSourceWrapper {
    public unsafe rtiEffectSource(vfcore.ChannelHandle* pObj) : base(pObj) {
    }
    public rtiEffectSource() {
    }
}
public partial class PanelSourceHandle : CDisposableInstance, System.IDisposable {
    /// <summary>
    /// TextureRef* pointer.
    /// </summary>
    private unsafe vfcore.TextureRef* nativePointer;
    private void DestroyHandle() {
        ReleaseHandle();
    }
    public unsafe vfcore.TextureRef* GetHandle() {
        return nativePointer;
    }
    protected unsafe vfcore.TextureRef* GetHandleForDerived() {
        return nativePointer;
    }
    ~PanelSourceHandle() {
        Dispose(false);
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        ReleaseHandle();
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    /// <summary>
    /// As with FilterSourceHandle, there is no bool conversion, so the returned pointer carries no
    /// validity check.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public static unsafe vfcore.TextureRef* op_MemberSelection(PanelSourceHandle Other) {
        return Other.nativePointer;
    }
}
public partial class PanelSourceWrapper : IRTObjectWrapper, System.IDisposable {
    // The engine hands a wrapper only objects of its kind.
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
    {
        return pObj != null;
    }

    /// <summary>
    /// This wrapper has no IsValid member; the field is used only by Dispose(true).
    /// </summary>
    protected readonly PanelSourceHandle _pInterface;
    protected int _threadId;
    public virtual unsafe void SetObject(vfcore.ChannelHandle* pObj) {
        _SetObject(pObj);
    }
    public virtual unsafe void ObjectChanged(vfcore.ChannelHandle* pObj, eObjectChangeType ctype, System.Collections.Generic.List<object> customChangeInfos) {
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 14u)) {
            object[] args = new object[2];
            vfcore.CRTObject* rtObject = NativeModule.GetRTObject((vfcore.CPRTObject*)pObj);
            args[0] = NativeModule.GetClassName(rtObject);
            args[1] = (int)ctype;
            // The prefix names IPanelSource; otherwise the trace matches the other wrappers.
            Braveren.AppFramework.DebugLog.Traceln(341u, 14u, string.Concat(string.Concat("  ", "rtiBase<class IPanelSource>::ObjectChanged"), "Class: {0}, ChangeType: {1}"), args);
        }
        _SetObject(pObj);
        System.GC.KeepAlive(this);
    }
    public void DoNothingPanelSource() {
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        if (disposing) {
            _pInterface.Dispose();
        }
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
/// <summary>
/// Both constructors chain to PanelSourceWrapper without adding state.
/// </summary>
public class rtiPanelSource : PanelSourceWrapper {
    public unsafe rtiPanelSource(vfcore.ChannelHandle* pObj) : base(pObj) {
    }
    public rtiPanelSource() {
    }
}
/// <summary>
/// Base for interfaces kept in one static registry. Each instance records its creating thread and a
/// registry index at construction. Invalidate makes CheckState throw, Dispose or the finalizer
/// removes the registry entry, and Shutdown disposes every instance still alive.
/// </summary>
public abstract class CExternalInterface : System.IDisposable {
    /// <summary>
    /// Managed id of the constructing thread. GetOwningThreadId returns it and Shutdown traces it.
    /// </summary>
    private int _threadId;
    /// <summary>
    /// Set only by Invalidate and never cleared. Valid and CheckState read it.
    /// </summary>
    private bool _invalid;
    /// <summary>
    /// Registry index returned by Add. Unregister casts it back to int to remove the entry.
    /// </summary>
    private ulong _index;
    public CExternalInterface() {
        _invalid = false;
        _threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
        // The registry is static and shared by all subclasses, so registration locks it against
        // constructors and unregistrations on other threads.
        lock (_interfaces) {
            // The registry stores a WeakReference, so registration does not keep the instance
            // alive and its finalizer can still run. Index is virtual, so an override runs here
            // before the derived constructor body has executed.
            Index = (ulong)_interfaces.Add(new System.WeakReference(this));
        }
    }
    /// <summary>
    /// Marks the instance invalid without disposing or unregistering it. Afterwards Valid is false
    /// and CheckState throws ObjectDisposedException.
    /// </summary>
    public void Invalidate() {
        _invalid = true;
    }
    public virtual ulong Index {
        get {
            return _index;
        }
        set {
            _index = value;
        }
    }
    /// <summary>
    /// Disposing path. It unregisters, exactly as the finalizer path does directly.
    /// </summary>
    private void DestroyInterface() {
        Unregister();
    }
    /// <summary>
    /// Removes this instance's entry by its stored index, under the same lock registration uses.
    /// </summary>
    private void Unregister() {
        lock (_interfaces) {
            _interfaces.Remove((int)_index);
        }
    }
    /// <summary>
    /// Disposes every registered instance whose target is still alive, tracing each one when the
    /// trace level is active, then empties the registry.
    /// </summary>
    public static void Shutdown() {
        // The lock is held for the whole sweep. Dispose reaches Unregister, which locks the same
        // registry again on this thread; C# lock is reentrant, so this does not block.
        lock (_interfaces) {
            foreach (System.WeakReference reference in _interfaces) {
                // Target is null once the instance has been collected. Such entries are skipped
                // here and dropped by Clear.
                CExternalInterface instance = (CExternalInterface)reference.Target;
                if (instance != null) {
                    if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341u, 6u)) {
                        object[] args = new object[3];
                        args[0] = instance._threadId;
                        args[1] = instance.GetType().FullName;
                        args[2] = instance._invalid;
                        Braveren.AppFramework.DebugLog.Traceln(341u, 6u, string.Concat(string.Concat("CExternalInterface::Shutdown", " "), "Uncollected   : Thread:{0}, ClassName: {1}, Invalid: {2}"), args);
                    }
                    // Dispose unregisters the instance and suppresses its finalizer, so the
                    // finalizer will not unregister it again later.
                    instance.Dispose();
                }
            }
            // Also drops entries whose targets were collected without running Unregister.
            _interfaces.Clear();
        }
    }
    /// <summary>
    /// No member of this class compares this id with the calling thread. It is only exposed to
    /// subclasses.
    /// </summary>
    protected int GetOwningThreadId() {
        return _threadId;
    }
    /// <summary>
    /// Public calls check this first: an invalidated interface refuses them.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    protected virtual bool CheckState() {
        // An invalidated interface throws rather than returning false. Otherwise this returns
        // true, so in this class the result is never false.
        if (_invalid) {
            throw new System.ObjectDisposedException(GetType().FullName);
        }
        return true;
    }
    /// <summary>
    /// Reflects only Invalidate. Dispose does not set _invalid, so a disposed but never invalidated
    /// instance still reports Valid.
    /// </summary>
    public virtual bool Valid {
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        get {
            return !_invalid;
        }
    }
    /// <summary>
    /// Finalizer path. It ends in Unregister, the same as the disposing path.
    /// </summary>
    ~CExternalInterface() {
        Dispose(false);
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
        // Both branches end in Unregister; the disposing branch goes through DestroyInterface.
        if (disposing) {
            DestroyInterface();
        } else {
            Unregister();
        }
    }
    /// <summary>
    /// Runs the disposing path, then suppresses the finalizer so the entry is not removed a second
    /// time.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Shared by every subclass. It also serves as the lock object for all registry access.
    /// </summary>
    private static Braveren.AppFramework.IndexedInstanceTracker<System.WeakReference> _interfaces = new Braveren.AppFramework.IndexedInstanceTracker<System.WeakReference>();
}
/// <summary>
/// Maps each key to at most one handler. All dictionary access is under lock(this), and handlers
/// are called only after the lock is released, so a handler can add or remove handlers without
/// deadlocking.
/// </summary>
public class DelegateByKeyInvoker<TKey, TDelegateArgsType> {
    private System.Collections.Generic.Dictionary<TKey, DelegateByKeyInvoker<TKey, TDelegateArgsType>.TypedArgsDelegate> _typeToDelegateDictionary;
    public DelegateByKeyInvoker() {
        _typeToDelegateDictionary = new System.Collections.Generic.Dictionary<TKey, DelegateByKeyInvoker<TKey, TDelegateArgsType>.TypedArgsDelegate>();
    }
    /// <summary>
    /// Replaces any handler for key and returns the one replaced, or null. Example:
    /// SetKeyHandler(k, h1) returns null; then SetKeyHandler(k, h2) returns h1 and leaves h2
    /// registered.
    /// </summary>
    public DelegateByKeyInvoker<TKey, TDelegateArgsType>.TypedArgsDelegate SetKeyHandler(TKey key, DelegateByKeyInvoker<TKey, TDelegateArgsType>.TypedArgsDelegate handlingDelegate) {
        lock (this) {
            TypedArgsDelegate previous = null;
            if (_typeToDelegateDictionary.TryGetValue(key, out previous)) {
                // The old entry must be removed first because Dictionary.Add throws
                // ArgumentException for a key that is already present.
                _typeToDelegateDictionary.Remove(key);
            }
            _typeToDelegateDictionary.Add(key, handlingDelegate);
            return previous;
        }
    }
    /// <summary>
    /// Returns the removed handler, or null when the key had none; in that case the dictionary is
    /// left unchanged.
    /// </summary>
    public DelegateByKeyInvoker<TKey, TDelegateArgsType>.TypedArgsDelegate RemoveKeyHandler(TKey key) {
        lock (this) {
            TypedArgsDelegate previous = null;
            if (_typeToDelegateDictionary.TryGetValue(key, out previous)) {
                _typeToDelegateDictionary.Remove(key);
            }
            return previous;
        }
    }
    /// <summary>
    /// Calls every registered handler once with args. Each handler's exceptions are swallowed so
    /// one failure does not stop the rest. The order is the dictionary's enumeration order.
    /// </summary>
    public void InvokeAll(TDelegateArgsType args) {
        TypedArgsDelegate[] handlers;
        lock (this) {
            // The handlers are copied under the lock and iterated after it is released. Handlers
            // added or removed during the loop do not affect this round.
            handlers = new TypedArgsDelegate[_typeToDelegateDictionary.Values.Count];
            _typeToDelegateDictionary.Values.CopyTo(handlers, 0);
        }
        foreach (TypedArgsDelegate handler in handlers) {
            try {
                handler(args);
            } catch (System.Exception) {
            }
        }
    }
    /// <summary>
    /// Calls the handler for key. An unknown key returns silently, and unlike InvokeAll, exceptions
    /// from the handler propagate to the caller.
    /// </summary>
    public void Invoke(TKey key, TDelegateArgsType args) {
        TypedArgsDelegate handler = null;
        lock (this) {
            if (!_typeToDelegateDictionary.TryGetValue(key, out handler)) {
                return;
            }
        }
        // Called outside the lock, so a handler that another thread removes just after the lookup
        // can still run this one time.
        handler(args);
    }
    /// <summary>
    /// Handler signature shared by all keys: one argument of the invoker's argument type and no
    /// result.
    /// </summary>
    public delegate void TypedArgsDelegate(TDelegateArgsType args);
}
