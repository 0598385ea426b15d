/*
 * Gathers the parameters for inserting clips into a DVD bucket: the base's project and bucket ids
 * plus an insert position, a track index, two durations and a list of insert records, each stored
 * through a write-only setter. The command is ready only once the project id, bucket id and
 * position are all set. The edit itself goes through the base's NativeEdit.Apply path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;


[Serializable]
internal class CDVDBucketAddClipsCommand : CBaseDVDBucketCommand, IDVDBucketAddClipsCommand
{
	#region member variables
	// Mandatory
	protected MTime? _position;
	protected uint? _trackIndex;

	// Optional
	protected MTime? _duration;
	protected MTime? _defaultDuration;

	/// <summary>
	/// Insert records pile up in call order. The list is created once and never cleared here, so
	/// each AddInsertInfo call appends another entry.
	/// </summary>
	readonly List<RecordInsertInfo> _insertInfos = new List<RecordInsertInfo>();
	#endregion

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Insert Clips\""; } }
	public override string Description { get { return "\"Insert Clips into DVD Bucket\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketAddClipsCommand); }
	#endregion

	#region constructors
	public CDVDBucketAddClipsCommand() : base()
	{
	}
	#endregion

	#region Implemented Methods
	/// <summary>
	/// Position is the only value this class adds to the check, so track index and both durations
	/// may stay null.
	/// </summary>
	public override bool OnIsInitialized()
	{
		return base.OnIsInitialized() && _position.HasValue;
	}

	#endregion

	public virtual MTime DefaultDuration
	{
		set { _defaultDuration = value; }
	}

	public virtual MTime Duration
	{
		set { _duration = value; }
	}

	public virtual MTime Position
	{
		set { _position = value; }
	}

	public virtual uint TrackIndex
	{
		set { _trackIndex = value; }
	}

	public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
	{
		_insertInfos.Add(info);
		return true;
	}
}
