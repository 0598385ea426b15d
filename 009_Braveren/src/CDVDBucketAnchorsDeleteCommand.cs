/*
 * Holds a list of anchor uids to delete from a DVD bucket, along with the base's project and
 * bucket ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;


[Serializable]
internal class CDVDBucketAnchorsDeleteCommand : CBaseDVDBucketCommand, IDVDBucketAnchorsDeleteCommand
{
	#region member variables
	// Mandatory
	protected IList<uint> _anchorUids;
	#endregion

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Delete Anchors\""; } }
	public override string Description { get { return "\"Delete Anchors\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketAnchorsDeleteCommand); }
	#endregion

	#region constructors
	public CDVDBucketAnchorsDeleteCommand() : base()
	{
	}
	#endregion

	#region Implemented Methods
	/// <summary>
	/// Only the base ids are checked. The uid list may be null or empty and the command still
	/// counts as ready.
	/// </summary>
	public override bool OnIsInitialized()
	{
		return base.OnIsInitialized();
	}

	#endregion

	#region Public Methods
	/// <summary>
	/// The list is kept by reference, so later changes the caller makes to it show up in the
	/// command.
	/// </summary>
	public virtual IList<uint> AnchorUids
	{
		set
		{
			_anchorUids = value;
		}
	}
	#endregion
}
