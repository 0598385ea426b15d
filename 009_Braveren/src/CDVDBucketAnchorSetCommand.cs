/*
 * Holds the parameters for placing an anchor in a DVD bucket: a position, the PTT and pinned
 * flags, an optional name and an optional instance id. Readiness needs the base ids, the position
 * and both flags. CustomCommandInfo checks readiness first and then returns the position inside a
 * CPositionCommandInfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;


[Serializable]
internal class CDVDBucketAnchorSetCommand : CBaseDVDBucketCommand, IDVDBucketAnchorSetCommand
{
	#region member variables

	// Mandatory
	protected MTime? _position;

	// Optional
	protected String _name;
	protected bool? _isPTT;
	protected bool? _isPinned;
	protected Int32? _instanceID;
	#endregion

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Set Anchor\""; } }
	public override string Description { get { return "\"Set Anchor\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketAnchorSetCommand); }
	#endregion

	#region constructors
	public CDVDBucketAnchorSetCommand() : base()
	{
	}

	#endregion

	#region Implemented Methods
	/// <summary>
	/// PTT and pinned are grouped with the optional fields, but both must be set here. The name and
	/// instance id may stay unset.
	/// </summary>
	public override bool OnIsInitialized()
	{
		return base.OnIsInitialized() && _position.HasValue
			&& _isPTT.HasValue
			&& _isPinned.HasValue;
	}

	#endregion

	#region Public Methods
	public virtual bool PTT
	{
		// When the setter is called through interop, the bool arrives as a single byte.
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			_isPTT = value;
			// Keeps this instance reachable by the garbage collector until the field has been
			// written.
			GC.KeepAlive(this);
		}
	}

	public virtual bool Pinned
	{
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			_isPinned = value;
			GC.KeepAlive(this);
		}
	}

	public virtual Int32 InstanceID
	{
		set
		{
			_instanceID = value;
		}
	}

	#endregion

	#region Overrided Methods
	public override CommandInfo CustomCommandInfo
	{
		get
		{
			ThrowIfNotInitialized();
			MTime pos = _position.GetValueOrDefault();
			return new CPositionCommandInfo(GetPublicType(), QuerySuccess(), UniqueId, Simulate, ExecutionMode, pos);
		}
	}
	#endregion

	public virtual MTime Position
	{
		set { _position = value; }
	}

	/// <summary>
	/// The name takes no part in the readiness check, so null is accepted.
	/// </summary>
	public virtual string AnchorName
	{
		set { _name = value; }
	}
}
