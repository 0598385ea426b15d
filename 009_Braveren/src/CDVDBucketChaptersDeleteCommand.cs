/*
 * Holds the anchor uids for chapters to remove from a DVD bucket, plus the base's project and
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
internal class CDVDBucketChaptersDeleteCommand : CBaseDVDBucketCommand, IDVDBucketChaptersDeleteCommand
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
	public override string Name { get { return "\"Delete Chapters\""; } }
	public override string Description { get { return "\"Delete Chapters\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketChaptersDeleteCommand); }
	#endregion

	#region constructors
	public CDVDBucketChaptersDeleteCommand() : base()
	{
	}
	#endregion

	#region Implemented Methods
	/// <summary>
	/// Readiness rests on the base ids alone, so a null or empty uid list still passes.
	/// </summary>
	public override bool OnIsInitialized()
	{
		return base.OnIsInitialized();
	}

	#endregion

	#region Public Methods
	/// <summary>
	/// The caller's list is stored as given, not copied. Edits made to it after this call change
	/// the uids the command carries.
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
