/*
 * Holds the target position and track index for moving the currently selected clips within a DVD
 * bucket, on top of the base's project and bucket ids.
 */
using System;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;


[Serializable]
internal class CDVDBucketMoveSelectedClipsCommand : CBaseDVDBucketCommand, IDVDBucketMoveSelectedClipsCommand
{
	#region member variables
	// Mandatory
	protected MTime? _position;
	/// <summary>
	/// Nullable so that an unset track index stays distinct from track zero.
	/// </summary>
	protected uint? _trackIndex;
	#endregion

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Move selected Clips\""; } }
	public override string Description { get { return "\"Move selected clips (reorder) within DVD Bucket\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketMoveSelectedClipsCommand); }
	#endregion

	#region constructors
	public CDVDBucketMoveSelectedClipsCommand()
		: base()
	{
	}
	#endregion

	#region Implemented Methods
	public override bool OnIsInitialized()
	{
		// Only the position is needed beyond the base ids; the track index may stay unset.
		return base.OnIsInitialized() && _position.HasValue;
	}
	#endregion

	public virtual MTime Position
	{
		set { _position = value; }
	}

	public virtual uint TrackIndex
	{
		set { _trackIndex = value; }
	}
}
