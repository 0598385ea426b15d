using System;
using System.Linq;
using Braveren.AppFramework;
using Braveren.TaltaNia;

using vfcore;

using System.Runtime.InteropServices;

/// <summary>
/// Base scene edit command class.
/// </summary>
[Serializable]
internal abstract class CBaseSceneCommand : BaseSingleObjectCommand
{
    // The clip's source is the target object of the scene edit.
    public virtual ID SourceId
    {
        set { _idTargetObject = value as NGID; }
    }

    /// <summary>
    /// Inherited subclass implement this function by calling appropriate low level functions.
    /// </summary>
    /// <param name="iScene"></param>
    /// <returns></returns>
    public unsafe virtual bool OnCanDoEditScene(LightHandle* iScene) { return OnDoEditScene(iScene); }
    /// <summary>
    /// Performs the edit on the scene handle; subclasses that do not override CanDo let CanDo call
    /// this directly, so the edit runs during the check.
    /// </summary>
    public unsafe virtual bool OnDoEditScene(LightHandle* iScene) { return NativeEdit.Apply(this, iScene); }
    // The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
    public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnCanDoEditScene((LightHandle*)cpTarget) ? cpTarget : null; }
    public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditScene((LightHandle*)cpTarget) ? cpTarget : null; }

    public abstract bool OnIsInitialized();

    /// <summary>
    /// IsInitialized override.
    /// </summary>
    public override bool IsInitialized
    {
        // Marshalled as a one-byte bool for the native caller; both the base state and the
        // subclass fields must be set.
        [return: MarshalAs(UnmanagedType.U1)]
        get { return (base.IsInitialized && OnIsInitialized()); }
    }

    /// <summary>
    /// OnIsSimulateAbsolute
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsSimulateAbsolute() { return true; }
}

[Serializable]
internal partial class CAddClipSceneCommand : CBaseSceneCommand, IAddClipSceneCommand
{
    // Object's properties.
    protected MTime? _sceneStart;

 
    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProvidesProgress { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool SubCommand { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProtectDocumentVesion { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Name
    {
        get { return "\"Add Scene\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Description
    {
        get { return "\"Add Scene\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override Type GetPublicType()
    {
        return typeof(IAddClipSceneCommand);
    }

    
    /// <summary>
    /// Inherited from CBaseSceneCommand
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditScene(LightHandle* iScene)
    {
        // The can-do check runs the edit itself, so its result depends on the edit succeeding.
        return OnDoEditScene(iScene);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // The command cannot run until the scene start has been set.
        return _sceneStart != null;
    }

    public virtual MTime SceneStart
    {
        set { _sceneStart = value; }
    }
}

[Serializable]
internal partial class CMoveClipSceneCommand : CBaseSceneCommand, IMoveClipSceneCommand
{
    // Object's properties.
    protected uint? _sceneIdx;
    protected MTime? _newSceneStart;

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProvidesProgress { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool SubCommand { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProtectDocumentVesion { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Name
    {
        get { return "\"Move Scene\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Description
    {
        get { return "\"Move Scene\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override Type GetPublicType()
    {
        return typeof(IMoveClipSceneCommand);
    }
    
    /// <summary>
    /// Write-only: setting it fills the nullable field that OnIsInitialized checks.
    /// </summary>
    public virtual uint SceneIdx
    {
        set { uint? iValue = value; _sceneIdx = iValue; }
    }
   
    /// <summary>
    /// Inherited from CBaseSceneCommand
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditScene(LightHandle* iScene)
    {
        return OnDoEditScene(iScene);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Both the scene index and the new start must be set before the command counts as
        // initialized.
        return _sceneIdx != null && _newSceneStart != null;
    }

    public virtual MTime NewSceneStart
    {
        set { _newSceneStart = value; }
    }
}

[Serializable]
internal partial class CHideClipSceneCommand : CBaseSceneCommand, IHideClipSceneCommand
{
    // Object's properties.
    protected uint? _sceneIdx;
    protected bool? _hideScene;

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProvidesProgress { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool SubCommand { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProtectDocumentVesion { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Name
    {
        get { return "\"Hide Scene\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Description
    {
        get { return "\"Hide Scene\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override Type GetPublicType()
    {
        return typeof(IHideClipSceneCommand);
    }

    public virtual uint SceneIdx
    {
        set { uint? iValue = value; _sceneIdx = iValue; }
    }

    public virtual bool HideScene
    {
        set { bool? iValue = value; _hideScene = iValue; }
    }
 
    /// <summary>
    /// Inherited from CBaseSceneCommand
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditScene(LightHandle* iScene)
    {
        return OnDoEditScene(iScene);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Both the index and the hide flag must be set; either value of the flag counts as set.
        return _sceneIdx != null && _hideScene != null;
    }
}

/// <summary>
/// Needs no parameters, so it is always initialized.
/// </summary>
[Serializable]
internal class CRehideClipScenesCommand : CBaseSceneCommand, IRehideClipScenesCommand
{
    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProvidesProgress { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool SubCommand { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProtectDocumentVesion { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Name
    {
        get { return "\"Rehide Scenes\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Description
    {
        get { return "\"Rehide Scenes\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override Type GetPublicType()
    {
        return typeof(IRehideClipScenesCommand);
    }

    /// <summary>
    /// Inherited from CBaseSceneCommand
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditScene(LightHandle* iScene)
    {
        return OnDoEditScene(iScene);
    }

    /// <summary>
    /// Must stay false: returning true here makes the edit repeat endlessly.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnDoEditScene(LightHandle* iScene)
    {
        // Will produce an infinitive loop if not returning false in this direction.
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }
}

[Serializable]
internal partial class CDeleteClipScenesCommand : CBaseSceneCommand, IDeleteClipScenesCommand
{
    // Object's properties.
    protected uint[] _Indexes;

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProvidesProgress { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool SubCommand { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProtectDocumentVesion { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Name
    {
        get { return "\"Delete Scene(s)\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Description
    {
        get { return "\"Delete Scene(s)\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override Type GetPublicType()
    {
        return typeof(IDeleteClipScenesCommand);
    }

    /// <summary>
    /// Inherited from CBaseSceneCommand
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditScene(LightHandle* iScene)
    {
        // Always false, so this check never reports that the delete can be done.
        return false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Requires at least one index; a null or empty array leaves the command uninitialized.
        return (_Indexes != null && _Indexes.Length > 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SetSceneIndexes(uint[] Indexes)
    {
        _Indexes = Indexes;
        return true;
    }
}

[Serializable]
internal partial class CToggleHiddenClipScenesCommand : CBaseSceneCommand, IToggleHiddenClipScenesCommand
{
    // Object's properties.
    protected bool? _hideScenes;
 
    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProvidesProgress { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool SubCommand { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool ProtectDocumentVesion { get { return false; } }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Name
    {
        get { return "\"Switch all hidden source scenes on and off\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override string Description
    {
        get { return "\"Switch all hidden source scenes on and off\""; }
    }

    /// <summary>
    /// Inherited from ICommandCore
    /// </summary>
    public override Type GetPublicType()
    {
        return typeof(IToggleHiddenClipScenesCommand);
    }

    /// <summary>
    /// Inherited from CBaseSceneCommand
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditScene(LightHandle* iScene)
    {
        return OnDoEditScene(iScene);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Initialized only once HideScenes has been set, to true or false.
        return _hideScenes != null;
    }

    public virtual bool HideScenes
    {
        set { bool? iValue = value; _hideScenes = iValue; }
    }
}
