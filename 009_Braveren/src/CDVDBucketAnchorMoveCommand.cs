/*
 * Holds the parameters for moving an anchor inside a DVD bucket and reports the target position
 * back as a CPositionCommandInfo. Setters fill nullable fields, so an unset value stays distinct
 * from zero. Reading CustomCommandInfo before the command is ready throws
 * InvalidOperationException.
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
internal class CDVDBucketAnchorMoveCommand : CBaseDVDBucketCommand, IDVDBucketAnchorMoveCommand
{
	#region member variables
	// Mandatory
	protected uint? _anchorUID;
	protected MTime? _position;

	// Optional
	protected int? _instanceID;
	protected int? _snapFrames;
	#endregion

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Move Anchor\""; } }
	public override string Description { get { return "\"Move Anchor\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketAnchorMoveCommand); }
	#endregion

	#region constructors
	public CDVDBucketAnchorMoveCommand() : base()
	{
	}
	#endregion

	#region Implemented Methods
	/// <summary>
	/// Although SnapFrames is grouped with the optional fields, it must be set for the command to
	/// be ready, along with position and anchor uid. Only InstanceID may stay unset.
	/// </summary>
	public override bool OnIsInitialized()
	{
		return base.OnIsInitialized() && _position.HasValue
			&& _anchorUID.HasValue
			&& _snapFrames.HasValue;
	}
	#endregion

	#region Public Methods
	public virtual UInt32 AnchorUID
	{
		set
		{
			_anchorUID = value;
		}
	}

	public virtual Int32 InstanceID
	{
		set
		{
			_instanceID = value;
		}
	}

	public virtual Int32 SnapFrames
	{
		set
		{
			_snapFrames = value;
		}
	}
	#endregion

	#region Overrided Methods
	public override CommandInfo CustomCommandInfo
	{
		get
		{
			ThrowIfNotInitialized();
			// Initialization was just checked, so the position has a value and GetValueOrDefault
			// returns it rather than a default MTime.
			MTime pos = _position.GetValueOrDefault();
			return new CPositionCommandInfo(GetPublicType(), QuerySuccess(), UniqueId, Simulate, ExecutionMode, pos);
		}
	}
	#endregion

	public virtual MTime Position
	{
		set { _position = value; }
	}
}
