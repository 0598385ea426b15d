/*
 * Defines serializable sequence-editing commands for effect tracks and masks. Each one derives
 * from BaseSequenceCommand and is exposed through the interface that GetPublicType returns.
 * Callers set a command up through write-only properties that copy values into private fields, and
 * [Serializable] carries those fields along when the command is serialized. Every command reports
 * no progress and does not protect the document version. Each one uses the same quoted text for
 * Name and Description, and answers OnCanDoEditSequence with the base IsInitialized value while
 * its OnIsInitialized returns true. Only SequenceEffectTrackCommand lets the caller mark it as a
 * sub-command.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;


/// <summary>
/// Collects the settings exposed through ISequenceAddEffectClipCommand: a target track index or a
/// new track name, a mask type, record-in and drag times, a drag-and-create flag and an ordered
/// list of insert records.
/// </summary>
[Serializable]
class SequenceEffectTrackCommand : BaseSequenceCommand, ISequenceAddEffectClipCommand
{
    private UInt32 _maskType;
    private string _trackName;
    private bool _newTrack;
    private UInt32 _uTrackIndex;
    /// <summary>
    /// Initialized at declaration so AddInsertInfo can append without a null check. Entries keep
    /// the order in which they were added, and duplicates are kept.
    /// </summary>
    private List<RecordInsertInfo> _insertInfos = new List<RecordInsertInfo>();
    /// <summary>
    /// The constructor does not assign _recIn or _dragTime, so they hold the MTime default until
    /// RecIn and DragTime are set.
    /// </summary>
    private MTime _recIn;
    private MTime _dragTime;
    private bool _dragAndCreate;
    private bool _isSubCommand;

    public override bool ProvidesProgress
    {
        // UnmanagedType.U1 marshals the bool as a single byte for native callers; the same
        // attribute appears on every bool getter and setter below.
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    /// <summary>
    /// Returns whatever IsSubCommand last stored, which is false after construction.
    /// </summary>
    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isSubCommand; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        // The returned text contains literal double quotes, and Description returns the identical
        // string.
        get { return "\"effect track\""; }
    }

    public override string Description
    {
        get { return "\"effect track\""; }
    }


    /// <summary>
    /// Returns the interface type rather than the concrete class, so callers see the command
    /// through ISequenceAddEffectClipCommand.
    /// </summary>
    public override Type GetPublicType()
    {
        return typeof(ISequenceAddEffectClipCommand);
    }

    /// <summary>
    /// Zeroes the indices and mask type and clears the flags. _trackName stays null and the MTime
    /// fields keep their defaults.
    /// </summary>
    public SequenceEffectTrackCommand()
    {
        _maskType = 0;
        _newTrack = false;
        _uTrackIndex = 0;
        _isSubCommand = false;
    }
    /// <summary>
    /// Editing is allowed exactly when the base IsInitialized reports true. The sequence handle
    /// passed in is not inspected.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {

        return IsInitialized;
    }

    /// <summary>
    /// Returns true unconditionally; none of the configured fields is checked, so an unconfigured
    /// command counts as initialized.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }


    /// <summary>
    /// Setter-only, so the value cannot be read back through the property. Being unsigned, it rules
    /// out negative indices.
    /// </summary>
    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual bool NewTrack
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set { _newTrack = value; }
    }

    public virtual UInt32 MaskType
    {
        set { _maskType = value; }
    }

    /// <summary>
    /// A null or empty name is stored as is; nothing here validates it.
    /// </summary>
    public virtual string NewTrackName
    {
        set { _trackName = value; }
    }

    public virtual MTime RecIn
    {
        set { _recIn = value; }
    }
    public virtual MTime DragTime
    {
        set { _dragTime = value; }
    }

    public virtual bool IsDragAndCreate
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set { _dragAndCreate = value; }
    }
    public virtual bool IsSubCommand
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set { _isSubCommand = value; }
    }

    /// <summary>
    /// Appends without checking for null or duplicates and always returns true, so the result never
    /// signals a rejected entry.
    /// </summary>
    public virtual bool AddInsertInfo(RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }
}
/// <summary>
/// Holds a mask type, a track and clip index pair and an _isCreate flag. Unlike
/// SequenceEffectTrackCommand it has no sub-command setter, so SubCommand is fixed at false.
/// </summary>
[Serializable]
class SequenceAddClipMaskCommand : BaseSequenceCommand, ISeuquenceAddClipMaskCommand
{
    private UInt32 _uTrackIndex;
    private UInt32 _uClipIndex;
    private UInt32 _maskType;
    private bool _isCreate;



    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"effect mask clip\""; }
    }

    public override string Description
    {
        get { return "\"effect mask clip\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISeuquenceAddClipMaskCommand);
    }

    /// <summary>
    /// Every field is set to zero or false, so an unconfigured command addresses track 0 and clip 0
    /// with mask type 0.
    /// </summary>
    public SequenceAddClipMaskCommand()
    {
        _maskType = 0;
        _uClipIndex = 0;
        _uTrackIndex = 0;
        _isCreate = false;
    }

    /// <summary>
    /// Same rule as the other commands: defers entirely to the base IsInitialized.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return IsInitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }


    public virtual UInt32 MaskType
    {
        set { _maskType = value; }
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual UInt32 ClipIndex
    {
        set { _uClipIndex = value; }
    }

    public virtual bool IsCreate
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set { _isCreate = value; }
    }
}

/// <summary>
/// Addresses one mask by three indices: the track, the clip on that track and the mask in that
/// clip. All three start at 0.
/// </summary>
[Serializable]
class SequenceSelectClipMask : BaseSequenceCommand, ISequenceSelectClipMask
{
    private UInt32 _uTrackIndex;
    private UInt32 _uClipIndex;
    private UInt32 _uClipMaskIndex;

    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"Select Clip Mask For Edit\""; }
    }

    public override string Description
    {
        get { return "\"Select Clip Mask For Edit\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceSelectClipMask);
    }

    public SequenceSelectClipMask()
    {
        _uClipMaskIndex = 0;
        _uClipIndex = 0;
        _uTrackIndex = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return IsInitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }


    public virtual UInt32 ClipMaskIndex
    {
        set { _uClipMaskIndex = value; }
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual UInt32 ClipIndex
    {
        set { _uClipIndex = value; }
    }
}

/// <summary>
/// Same three-index layout, defaults and overrides as SequenceSelectClipMask; only the name and the
/// public interface differ.
/// </summary>
[Serializable]
class SequenceDeleteClipMask : BaseSequenceCommand, ISequenceDeleteClipMask
{
    private UInt32 _uTrackIndex;
    private UInt32 _uClipIndex;
    private UInt32 _uClipMaskIndex;

    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"Delete Clip Mask\""; }
    }

    public override string Description
    {
        get { return "\"Delete Clip Mask\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceDeleteClipMask);
    }

    public SequenceDeleteClipMask()
    {
        _uClipMaskIndex = 0;
        _uClipIndex = 0;
        _uTrackIndex = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return IsInitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }


    public virtual UInt32 ClipMaskIndex
    {
        set { _uClipMaskIndex = value; }
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual UInt32 ClipIndex
    {
        set { _uClipIndex = value; }
    }
}

/// <summary>
/// Adds a source and a destination mask index to the track and clip indices. Both start at 0, so an
/// unconfigured command has equal source and destination.
/// </summary>
[Serializable]
class SequenceMoveClipMask : BaseSequenceCommand, ISequenceMoveClipMask
{
    private UInt32 _uTrackIndex;
    private UInt32 _uClipIndex;
    private UInt32 _uSrcClipMaskIndex;
    private UInt32 _uDstClipMaskIndex;

    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"Change ClipMask Order\""; }
    }

    public override string Description
    {
        get { return "\"Change ClipMask Order\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceMoveClipMask);
    }

    public SequenceMoveClipMask()
    {
        _uSrcClipMaskIndex = 0;
        _uDstClipMaskIndex = 0;
        _uClipIndex = 0;
        _uTrackIndex = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return IsInitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }

    public virtual UInt32 ClipIndex
    {
        set { _uClipIndex = value; }
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual UInt32 SrcClipMaskIndex
    {
        set { _uSrcClipMaskIndex = value; }
    }

    public virtual UInt32 DstClipMaskIndex
    {
        set { _uDstClipMaskIndex = value; }
    }
}

/// <summary>
/// Carries a file path, a track index or new track name, a record-in time, an override flag, a
/// frame length and an ordered list of insert records.
/// </summary>
[Serializable]
class SequenceLoadTrackMaskCommand : BaseSequenceCommand, ISequenceLoadTrackMaskCommand
{
    private UInt32 _uTrackIndex;
    private string _trackName;
    private string _loadFilePath;
    private MTime _recIn;
    private bool _isOverride;
    private List<RecordInsertInfo> _insertInfos = new List<RecordInsertInfo>();
    private Double _frameLen;
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"Load Track Mask\""; }
    }

    public override string Description
    {
        get { return "\"Load Track Mask\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceLoadTrackMaskCommand);
    }

    /// <summary>
    /// Unlike the other constructors, this one gives _recIn an MTime built from 0.0 rather than
    /// leaving the default, and sets both strings to null explicitly.
    /// </summary>
    public SequenceLoadTrackMaskCommand()
    {
        _frameLen = 0;
        _recIn = new MTime(0.0);
        _uTrackIndex = 0;
        _isOverride = false;
        _trackName = null;
        _loadFilePath = null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return IsInitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual string NewTrackName
    {
        set { _trackName = value; }
    }


    public virtual string LoadFilePath
    {
        set { _loadFilePath = value; }
    }

    public virtual MTime RecIn
    {
        set { _recIn = value; }
    }

    public virtual bool IsOverride
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set { _isOverride = value; }
    }

    /// <summary>
    /// Stored without a range check, so zero or negative lengths are kept as given.
    /// </summary>
    public virtual double FrameLength
    {
        set { _frameLen = value;}
    }

    /// <summary>
    /// Behaves like SequenceEffectTrackCommand.AddInsertInfo: appends unconditionally and returns
    /// true.
    /// </summary>
    public virtual bool AddInsertInfo(RecordInsertInfo info)
    {
        _insertInfos.Add(info);
        return true;
    }
}

/// <summary>
/// Targets a single clip by track and clip index. The constructor leaves _isOverride at its default
/// false.
/// </summary>
[Serializable]
class SequenceLoadClipMaskCommand : BaseSequenceCommand, ISequenceLoadClipMaskCommand
{
    private UInt32 _uTrackIndex;
    private UInt32 _uClipIndex;
    private string _loadFilePath;
    private bool _isOverride;


    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"Load Clip Mask\""; }
    }

    public override string Description
    {
        get { return "\"Load Clip Mask\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceLoadClipMaskCommand);
    }

    public SequenceLoadClipMaskCommand()
    {
        _uTrackIndex = 0;
        _uClipIndex = 0;
        _loadFilePath = null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return IsInitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual UInt32 ClipIndex
    {
        set { _uClipIndex = value; }
    }


    public virtual string LoadFilePath
    {
        set { _loadFilePath = value; }
    }

    public virtual bool IsOverride
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set { _isOverride = value; }
    }

}

/// <summary>
/// Records track and clip indices, an output path and a mask duration. The path stays null until
/// SaveFilePath is assigned.
/// </summary>
[Serializable]
class SequenceSaveTrackMaskCommand : BaseSequenceCommand, ISequenceSaveTrackMaskCommand
{
    private UInt32 _uTrackIndex;
    private UInt32 _uClipIndex;
    private double _maskDuration;
    private string _saveFilePath;
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"Save Track Mask\""; }
    }

    public override string Description
    {
        get { return "\"Save Track Mask\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceSaveTrackMaskCommand);
    }

    public SequenceSaveTrackMaskCommand()
    {
        _uTrackIndex = 0;
        _uClipIndex = 0;
        _saveFilePath = null;
        _maskDuration = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return IsInitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual UInt32 ClipIndex
    {
        set { _uClipIndex = value; }
    }


    public virtual string SaveFilePath
    {
        set { _saveFilePath = value; }
    }

    /// <summary>
    /// Any double, including zero or a negative value, is stored as is.
    /// </summary>
    public virtual double MaskDuration
    {
        set { _maskDuration = value; }
    }
}

/// <summary>
/// Extends the SequenceSaveTrackMaskCommand field set with a mask index, addressing one mask inside
/// one clip.
/// </summary>
[Serializable]
class SequenceSaveClipMaskCommand : BaseSequenceCommand, ISequenceSaveClipMaskCommand
{
    private UInt32 _uTrackIndex;
    private UInt32 _uClipIndex;
    private UInt32 _uClipMaskIndex;
    private double _maskDuration;
    private string _saveFilePath;
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"Save Clip Mask\""; }
    }

    public override string Description
    {
        get { return "\"Save Clip Mask\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceSaveClipMaskCommand);
    }

    public SequenceSaveClipMaskCommand()
    {
        _uTrackIndex = 0;
        _uClipIndex = 0;
        _uClipMaskIndex = 0;
        _saveFilePath = null;
        _maskDuration = 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return IsInitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual UInt32 ClipIndex
    {
        set { _uClipIndex = value; }
    }

    public virtual UInt32 ClipMaskIndex
    {
        set { _uClipMaskIndex = value; }
    }


    public virtual string SaveFilePath
    {
        set { _saveFilePath = value; }
    }

    public virtual double MaskDuration
    {
        set { _maskDuration = value; }
    }
}

/// <summary>
/// Holds a track index and two times. It defines no constructor, so all three fields keep their
/// default values until their setters run.
/// </summary>
[Serializable]
class SequenceSetMaskCreateSignCommand : BaseSequenceCommand, ISequenceSetMaskCreateSignCommand
{
    private UInt32 _uTrackIndex;
    private MTime _recIn;
    private MTime _dragTime;

    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get
        {
            return "\"effect track\"";
        }
    }

    public override string Description
    {
        get
        {
            return "\"effect track\"";
        }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceSetMaskCreateSignCommand);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return IsInitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }

    public virtual MTime RecIn
    {
        set { _recIn = value; }
    }
    public virtual MTime DragTime
    {
        set { _dragTime = value; }
    }
}

/// <summary>
/// Holds only a track index and a name. With no constructor, _trackName stays null and _uTrackIndex
/// stays 0 until set.
/// </summary>
[Serializable]
class SequenceAddEffectClipTrackCommand : BaseSequenceCommand, ISequenceAddEffectClipTrackCommand
{
    private UInt32 _uTrackIndex;
    private string _trackName;
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }

    public override string Name
    {
        get { return "\"effect track\""; }
    }

    public override string Description
    {
        get { return "\"effect track\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceAddEffectClipTrackCommand);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe  bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return IsInitialized;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return true;
    }

    public virtual UInt32 TrackIndex
    {
        set { _uTrackIndex = value; }
    }
    public virtual string NewTrackName
    {
        set { _trackName = value; }
    }
}
