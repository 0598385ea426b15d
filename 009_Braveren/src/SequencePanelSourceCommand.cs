/*
 * Defines the panel-source commands, which act on one target object through
 * BaseSingleObjectCommand rather than on a whole sequence. An abstract base stores the shared
 * settings: source type, shape index, mask shape operator, track and clip indices, property id and
 * insert records. That base routes both the can-edit check and the edit itself through
 * OnDoEditFilterSource, which hands the target to NativeEdit.Apply. The three concrete classes
 * differ only in Name, Description and public interface, and each reports SubCommand from the
 * shared _isSub flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
abstract class SequencePanelSourceCommandBase : BaseSingleObjectCommand, ISequencePanelSourceCommandBase
{
    protected bool _isSub;
    protected List<RecordInsertInfo> _insertInfos = new List<RecordInsertInfo>();
    protected int _sourceType;
    protected int _sourceShapeIndex;
    protected IOperatorProperty _msOp;
    protected UInt32 _uTrackIndex;
    protected UInt32 _uClipIndex;
    protected OperatorId _propertyId;

    /// <summary>
    /// _sourceType starts at -1 rather than 0 until SourceType is set. _uTrackIndex, _uClipIndex
    /// and _propertyId keep their defaults.
    /// </summary>
    public SequencePanelSourceCommandBase()
    {
        _isSub = false;
        _sourceType = -1;
        _sourceShapeIndex = 0;
        _msOp = null;
    }

    /// <summary>
    /// Returns true regardless of any configured state.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsSimulateAbsolute()
    {
        return true;
    }
    /// <summary>
    /// This return attribute applies to SetFilterSourceID despite the blank line. An invalid id
    /// returns false and leaves TargetObjectId unchanged. Otherwise the as-cast stores null when id
    /// is not an NGID, yet the method still returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]

    public virtual bool SetFilterSourceID(ID id)
    {
        if (id.IsInvalid()) return false;
        TargetObjectId = id as NGID;
        return true;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual unsafe bool OnDoEditFilterSource(PenHandle* iSource) { return NativeEdit.Apply(this, iSource); }
    // The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
    public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditFilterSource((PenHandle*)cpTarget) ? cpTarget : null; }
    /// <summary>
    /// Makes the same call as OnCanDoEdit, so checking and applying both run NativeEdit.Apply.
    /// Success returns cpTarget and failure returns null.
    /// </summary>
    public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditFilterSource((PenHandle*)cpTarget) ? cpTarget : null; }

    public virtual bool IsSubcommand
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set { _isSub = value; }
    }

    public virtual int SourceType
    {
        set { _sourceType = value; }
    }

    public virtual IOperatorProperty MaskShapeOp
    {
        set { _msOp = value; }
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual UInt32 ClipIndex
    {
        set { _uClipIndex = value; }
    }

    public virtual OperatorId PanelSourcePropertyID
    {
        set { _propertyId = value; }
    }

    public virtual int SourceShapeIndex
    {
        set { _sourceShapeIndex = value; }
    }

    /// <summary>
    /// Appends without checks and always returns true; the list lives in the base, so all three
    /// subclasses share this behaviour.
    /// </summary>
    public virtual bool AddInsertInfo(RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }
}

[Serializable]
class SequencePanelSourceCommand_Add : SequencePanelSourceCommandBase, ISequencePanelSourceCommand_Add
{
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    /// <summary>
    /// Reads the flag written through IsSubcommand in the base class, which is false by default.
    /// </summary>
    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isSub; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"panel source add\""; }
    }

    public override string Description
    {
        get { return "\"panel source add\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequencePanelSourceCommand_Add);
    }

}

[Serializable]
class SequencePanelSourceCommand_Delete : SequencePanelSourceCommandBase, ISequencePanelSourceCommand_Delete
{
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isSub; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"panel source delete\""; }
    }

    public override string Description
    {
        get { return "\"panel source delete\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequencePanelSourceCommand_Delete);
    }

}

[Serializable]
class SequencePanelSourceCommand_Replace : SequencePanelSourceCommandBase, ISequencePanelSourceCommand_Replace
{
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isSub; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"panel source replace\""; }
    }

    public override string Description
    {
        get { return "\"panel source replace\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequencePanelSourceCommand_Replace);
    }

}
