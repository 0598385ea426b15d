using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.AppFramework;
/// <summary>
/// Sequence Insert Command
/// </summary>
[Serializable]
class SequenceInsertCommand : BaseSequenceCommand, ISequenceInsertCommand
{
	//
	//	Protected Members
	protected MTime _position;
	/// <summary>
	/// When true, a track name must also be set before the command counts as initialised.
	/// </summary>
	protected bool _insertNewTrack;

	protected UInt32 _trackIndex;

	protected string _newTrackName;
	protected bool _replaceExisting;
	protected bool _bAutoSnapFirstClip = false;

	protected bool _is3DEnable = false;

	protected  readonly List<object> _insertInfos = new List<object>();
	protected readonly List<ID> _insertedIds = new List<ID>();

	protected int _snapFrames = 0;
	protected Braveren.TaltaNia.Commands.Sequence.SourceCategories _sourceCategories;
	protected bool _bDeduceFormatFromFirstClip;
	protected bool _isSubcommand; //subcommand or not
	protected VideoFormat? _defaultFormat;

	/// <summary>
	/// SequenceInsertCommand ctor
	/// </summary>
	public SequenceInsertCommand()
	{
		//
		//	Initial the newly allocate object with defaults for all non-FrameAccurateObject-inherited members.
		//	We insert stuff at the very end by default
		MTime mTime = MTime.Unassigned;
		// Unassigned position marks it unset; OnIsInitialized requires it to be assigned.
		_position = mTime;

		// MaxValue marks the track index as unset; OnIsInitialized rejects it.
		_trackIndex = UInt32.MaxValue;

		_insertNewTrack = false;
		_newTrackName = null;

		_snapFrames = 0;
		_sourceCategories = Braveren.TaltaNia.Commands.Sequence.SourceCategories.ITEMCAT_ALL;
		_isSubcommand = false;
	}

	public virtual bool InsertNewTrack
	{
		set { _insertNewTrack = value; }
	}

	public virtual string NewTrackName
	{
		set { _newTrackName = value; }
	}
	public virtual bool ReplaceExistingClip
	{
		set { _replaceExisting = value; }
	}
	/// <summary>
	/// set auto snap first clip flag
	/// </summary>
	public virtual bool AutoSnapFirstClip
	{
		set { _bAutoSnapFirstClip = value; }
	}
	/// <summary>
	/// set 3d enable flag.
	/// </summary>
	public virtual bool Is3DEnable
	{
		set { _is3DEnable = value; }
	}
	/// <summary>
	/// set snap frames
	/// </summary>
	public virtual int SnapFrames
	{
		set { _snapFrames = value; }
	}
	/// <summary>
	/// set Source Categories
	/// </summary>
	public virtual Braveren.TaltaNia.Commands.Sequence.SourceCategories Categories
	{
		set { _sourceCategories = value; }
	}

	public virtual bool DeduceFormatFromFirstClip
	{
		set { _bDeduceFormatFromFirstClip = value; }
	}

	public virtual VideoFormat DefaultFormat
	{
		set { _defaultFormat = value; }
	}

	/// <summary>
	/// if you set this flag to true, the consumer must ctor command with session command id
	/// Subcommand could only work with top level command together.
	/// </summary>
	public override bool SubCommand
	{
		get { return _isSubcommand; }
	}

	public virtual bool IsSubcommand
	{
		set { _isSubcommand = value; }
	}

	/// <summary>
	/// no progress
	/// </summary>
	public override bool ProvidesProgress
	{
		get { return false; }
	}

	public override bool ProtectDocumentVesion
	{
		get { return false; }
	}
	/// <summary>
	/// get command name
	/// </summary>
	public override string Name
	{
		get { return "\"Insert Clips\""; }
	}

	/// <summary>
	/// get command description
	/// </summary>
	public override string Description
	{
		get { return "\"Insert Clips into Sequence\""; }
	}

	/// <summary>
	/// return this command public type.
	/// </summary>
	public override Type GetPublicType()
	{
		return typeof(ISequenceInsertCommand);
	}

	/// <summary>
	/// when intialize insert command.
	/// </summary>
	public override bool OnIsInitialized()
	{
		// Needs at least one item to insert, an assigned position, a set track index, and a name
		// whenever a new track is requested.
		return (_insertInfos.Count > 0 && _position.IsAssigned
			&& _trackIndex != UInt32.MaxValue
			&& (!_insertNewTrack || _newTrackName != null));

	}

	/// <summary>
	/// calculate crc.
	/// </summary>
	public override bool CalculateCRC(ref uint crc)
	{
		// Folds every setting into the checksum after the base part, so two commands with the same
		// settings produce the same value. The order of the fields affects the result.
		base.CalculateCRC(ref crc);

		crc = Module1.CalculateCrc((UInt32)_position.GetHashCode(), crc);

		crc = Module1.CalculateCrc((UInt32)_trackIndex.GetHashCode(), crc);

		crc = Module1.CalculateCrc((UInt32)_insertNewTrack.GetHashCode(), crc);

		// A null name contributes 0 so it can still be folded in.
		crc = Module1.CalculateCrc((UInt32)(_newTrackName == null ? 0 : _newTrackName.GetHashCode()), crc);

		crc = Module1.CalculateCrc((UInt32)_bDeduceFormatFromFirstClip.GetHashCode(), crc);

		crc = Module1.CalculateCrc((UInt32)_replaceExisting.GetHashCode(), crc);
		crc = Module1.CalculateCrc((UInt32)_snapFrames.GetHashCode(), crc);

		crc = Module1.CalculateCrc((UInt32)_bAutoSnapFirstClip.GetHashCode(), crc);

		crc = Module1.CalculateCrc((UInt32)_sourceCategories.GetHashCode(), crc);

		// An unset default format hashes as the type's default value, so unset and an explicit
		// default give the same checksum.
		crc = Module1.CalculateCrc((UInt32)_defaultFormat.GetValueOrDefault().GetHashCode(), crc);

		foreach (var insertInfo in _insertInfos)
		{
			// Arguments are passed in the reverse order from the lines above; each item's hash is
			// folded in list order.
			crc = Module1.CalculateCrc(crc, (UInt32)insertInfo.GetHashCode());
		}

		// Keeps this object alive until the checksum is complete.
		GC.KeepAlive(this);

		return true;
	}

	/// <summary>
	/// get command info
	/// </summary>
	public override CommandInfo CustomCommandInfo
	{
		get
		{
			// Built on each read, so it reports the inserted ids as they stand at that moment.
			return new CSequenceInsertCommandInfo
				(GetPublicType(), QuerySuccess(), UniqueId,
				Simulate, ExecutionMode, _insertedIds);
		}
	}

	public virtual MTime Position
	{
		set { _position = value; }
	}

	public virtual uint TrackIndex
	{
		set { _trackIndex = value; }
	}

	public virtual bool AddInsertInfo(IDInsertInfo info)
	{
		_insertInfos.Add(info);
		return true;
	}

	public virtual bool AddInsertInfo(RecordInsertInfo info)
	{
		_insertInfos.Add(info);
		return true;
	}

	public virtual bool AddInsertInfo(SceneInsertInfo info)
	{
		_insertInfos.Add(info);
		return true;
	}
}
