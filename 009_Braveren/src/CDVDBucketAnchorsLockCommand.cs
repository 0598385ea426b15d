/*
 * Holds the lock state to apply to the anchors of a DVD bucket, along with the base's project and
 * bucket ids.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;


[Serializable]
internal class CDVDBucketAnchorsLockCommand : CBaseDVDBucketCommand, IDVDBucketAnchorsLockCommand
{
	#region member variables
	// Mandatory
	protected bool? _locked;
	#endregion

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Lock Anchors\""; } }
	public override string Description { get { return "\"Lock Anchors\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketAnchorsLockCommand); }
	#endregion

	#region constructors
	public CDVDBucketAnchorsLockCommand() : base()
	{
	}
	#endregion

	#region Implemented Methods
	public override bool OnIsInitialized()
	{
		// The flag is nullable so that "not set" differs from false. A command whose Locked was
		// never assigned is not ready, even when the base ids are set.
		return base.OnIsInitialized() && _locked.HasValue;
	}

	#endregion

	#region Public Methods
	public virtual bool Locked
	{
		// Interop callers pass the bool as a single byte.
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			_locked = value;
		}
	}
	#endregion
}
