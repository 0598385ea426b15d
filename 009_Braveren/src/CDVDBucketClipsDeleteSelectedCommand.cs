/*
 * Deletes the clips currently selected in a DVD bucket. It carries no parameters of its own beyond
 * the base's project and bucket ids.
 */
using System;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;


[Serializable]
internal class CDVDBucketClipsDeleteSelectedCommand : CBaseDVDBucketCommand, IDVDBucketClipsDeleteSelectedCommand
{
	#region member variables
	#endregion

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Delete Clips\""; } }
	public override string Description { get { return "\"Delete Clips from DVD Bucket\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketClipsDeleteSelectedCommand); }
	#endregion

	#region constructors
	public CDVDBucketClipsDeleteSelectedCommand()
		: base()
	{
	}
	#endregion

	#region Implemented Methods
	/// <summary>
	/// With nothing of its own to check, readiness is just the base test: the bucket id is set and
	/// the base command's own conditions hold.
	/// </summary>
	public override bool OnIsInitialized()
	{
		return base.OnIsInitialized();
	}
	#endregion
}
