/*
 * Holds a list of clips and a selection type for selecting clips in a DVD bucket. Both are set
 * together through SetClips.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;


[Serializable]
internal class CDVDBucketClipsSelectCommand : CBaseDVDBucketCommand, IDVDBucketClipsSelectCommand
{
	#region member variables
	private readonly List<ClipTrackInfo> _clips = new List<ClipTrackInfo>();
	private SelectionType? _selectionType;
	#endregion

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Select Clips\""; } }
	public override string Description { get { return "\"Select Clips\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketClipsSelectCommand); }
	#endregion

	#region constructors
	public CDVDBucketClipsSelectCommand() : base()
	{
	}
	#endregion

	#region Implemented Methods
	public override bool OnIsInitialized()
	{
		// Clips and selection type are not part of the check. The command is ready once the base
		// ids are set, even if no clips were given.
		return base.OnIsInitialized();
	}

	public virtual void SetClips(IList<ClipTrackInfo> clipIndices, SelectionType selectionType)
	{
		// Each call replaces the stored clips, and the entries are copied into this class's own
		// list.
		_clips.Clear();
		_clips.AddRange(clipIndices);
		_selectionType = selectionType;
	}

	#endregion
}
