using System;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

#region BaseCommand

/// <summary>
/// Base commands to achieve common part of CCommands
/// </summary>
[Serializable]
public abstract class  BaseCommand : Braveren.AppFramework.CCommand
{
    public BaseCommand()
    {
        _success = false;
    }

    /// <summary>
    /// The success flag is not serialized, so a deserialized command reports failure until Do runs
    /// again.
    /// </summary>
    [NonSerialized]
    private bool _success;

    [return: MarshalAs(UnmanagedType.I1)]
    override public bool QuerySuccess() { return this._success; }
    protected bool Success { set { _success = value; } }
    /// <summary>
    /// If the command execution can produce progress information, then this property should be TRUE
    /// </summary>
    abstract public override bool ProvidesProgress { [return: MarshalAs(UnmanagedType.I1)] get; }
    override public object UserData { get { return null; } }
    abstract public override bool SubCommand { [return: MarshalAs(UnmanagedType.I1)] get; }

    /// <summary>
    /// Data which should not be saved over continous Playback.
    /// </summary>
    abstract public override bool ProtectDocumentVesion { [return: MarshalAs(UnmanagedType.I1)] get; }
    abstract public override Type GetPublicType();
    abstract public override string Name { get; }
    abstract public override string Description { get; }
}
#endregion
#region IBaseSingleObjectCommand
[Serializable]
public abstract partial class BaseSingleObjectCommand : BaseCommand
{
    public BaseSingleObjectCommand()
        : base()
    {
        // A command stays uninitialized until a valid target ID is assigned.
        _idTargetObject = NGID.InvalidId;
    }

    protected NGID _idTargetObject = NGID.InvalidId;
    protected int? _initialVersion;
    protected int? _finalVersion;

    protected NGID TargetObjectId { get { return _idTargetObject; } set { _idTargetObject = value; } }
    public override CommandContext TargetContext { get { return CommandContext.Empty; } }
    public override CommandContext OperationContext { get { return CommandContext.Empty; } }
    public override bool IsInitialized { get { return _idTargetObject.IsInvalid() == false; } }
    [return: MarshalAs(UnmanagedType.I1)]
    public override bool CanDo()
    {
        // The using block is empty; it only brackets a marker around the call.
        using (new GBMess(347u, 0u, "BaseSingleObjectCommand::CanDo() : " + this.GetType().FullName))
        {
        }

        // When trace flag 5 is set and flag 31 is not, the check is skipped and CanDo always
        // reports true.
        if (CBarneyModule.IsTraceFlagSet(302u, 5u) &&
            !CBarneyModule.IsTraceFlagSet(302u, 31u))
        {
            GC.KeepAlive(this);
            return true;
        }

        // Do(true) runs the edit as a simulation, so the check leaves the target unchanged.
        bool CanDo = this.Do(true);

        if (ResDebug.Is_wPrintf_User_Level_Active(345u, 3u))
        {
            object[] t = new object[] { _idTargetObject, Simulate, CanDo };
            DebugLog.Traceln(345u, 3u, "BaseSingleObjectCommand::CanDo" + " " + "Target: {0}, Simulate: {1}, Result: {2} ", t);
        }

        GC.KeepAlive(this);
        return CanDo;
    }

    public override void Do()
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(345u, 3u))
        {
            object[] t = new object[] { _idTargetObject, Simulate };
            DebugLog.Traceln(345u, 3u, "BaseSingleObjectCommand::Do" + " " + "Target: {0}, Simulate: {1} ", t);
        }

        // Do(false) performs the real edit, and its result is stored for QuerySuccess to report.
        Success = Do(false);

        if (!QuerySuccess())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(345u, 1u))
            {
                object[] t = new object[] { };
                DebugLog.Traceln(345u, 1u, "BaseSingleObjectCommand::Do" + " " + "COMMAND FAILED!", t);
            }
        }
    }

    [return: MarshalAs(UnmanagedType.I1)]
    public override bool CalculateCRC(ref uint crc)
    {
        base.CalculateCRC(ref crc);
        // Only the target ID's hash is folded into the CRC. The method always returns false,
        // whatever CRC is produced.
        crc = CBarneyModule.CalcCRCMDL(crc, (uint)_idTargetObject.GetHashCode());
        GC.KeepAlive(this);
        return false;
    }

    public unsafe abstract CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget);
    public unsafe abstract CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget);
    /// <summary>
    /// Needed for Doc modified only (Manual animation).
    /// If returns true, this command will not be evaluated in case of initial animation value. 
    /// So immediate version increase can be avoided.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    public abstract bool OnIsSimulateAbsolute();

    /// <summary>
    /// Finds the target object in its document and runs this level's edit on it: the check when
    /// simulating, after which the document is left as it was, or the edit, which makes a new
    /// document version. The versions before and after the edit are kept for Undo and Redo.
    /// </summary>
    protected unsafe bool Do(bool simulate)
    {
        if (!IsInitialized)
        {
            return false;
        }
        uint docId = _idTargetObject.DocId;
        CPNGObject* target = Module1.GetDocumentObject(docId, _idTargetObject.ObjPath);
        if (target == null)
        {
            return false;
        }
        int initialVersion = NativeDocumentStore.GetVersion(docId);
        NativeDocumentStore.BeginEdit(docId);
        bool done = (simulate ? OnCanDoEdit(null, target) : OnDoEdit(null, target)) != null;
        if (done && !simulate)
        {
            done = OnCommit(target, _idTargetObject.ObjPath);
        }
        int finalVersion = NativeDocumentStore.EndEdit(docId, done && !simulate);
        if (done && !simulate)
        {
            _initialVersion = initialVersion;
            _finalVersion = finalVersion;
        }
        return done;
    }

    /// <summary>
    /// Called with the edited object before its edit becomes a document version; false drops the edit.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    public virtual unsafe bool OnCommit(CPNGObject* cpEdited, CObjPath* editedPath)
    {
        return true;
    }

    public override bool Undo()
    {
        return _initialVersion.HasValue && NativeDocumentStore.SetVersion(_idTargetObject.DocId, _initialVersion.Value);
    }

    public override bool Redo()
    {
        return _finalVersion.HasValue && NativeDocumentStore.SetVersion(_idTargetObject.DocId, _finalVersion.Value);
    }
}
#endregion
