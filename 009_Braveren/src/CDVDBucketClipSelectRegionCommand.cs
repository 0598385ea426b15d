/*
 * Holds track regions to select in a DVD bucket, a selection type, and whether region start and
 * end points are included. SetRegion fills all three at once. The command is ready when the base
 * ids are set and at least one region is stored.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;


[Serializable]
internal class CDVDBucketClipSelectRegionCommand : CBaseDVDBucketCommand, IDVDBucketClipSelectRegionCommand
{
	#region member variables

	// Mandatory
	private readonly List<RegionTrackInfo> _regions = new List<RegionTrackInfo>();

	// Optional
	private SelectionType? _selectionType;
	private bool? _includeStartEnd;
	#endregion

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Select Region\""; } }
	public override string Description { get { return "\"Select Region\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketClipSelectRegionCommand); }
	#endregion

	#region constructors
	public CDVDBucketClipSelectRegionCommand() : base()
	{
	}

	#endregion

	#region Implemented Methods
	public override bool OnIsInitialized()
	{
		// SetRegion assigns both nullable fields together. After any SetRegion call, this check
		// comes down to the base ids and whether the region list had entries.
		return base.OnIsInitialized() && _regions.Count > 0
			&& _selectionType.HasValue
			&& _includeStartEnd.HasValue;
	}

	public virtual void SetRegion(IList<RegionTrackInfo> regions, SelectionType selectionType, bool includeStartEnd)
	{
		// Clearing first makes each call replace the earlier regions rather than add to them.
		// AddRange copies the entries, so later changes to the caller's list don't reach this one.
		_regions.Clear();
		_regions.AddRange(regions);
		_selectionType = selectionType;
		_includeStartEnd = includeStartEnd;
	}

	#endregion
}
