/*
 * Holds the parameters for selecting anchors in a DVD bucket: a list of anchor indices, a
 * selection type and an optional instance id. The command is ready when the base ids are set, the
 * index list is non-null and non-empty, and a selection type is given. CustomCommandInfo checks
 * this first and throws InvalidOperationException otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml;
using Braveren.AppFramework;
using Braveren.AppFramework.WinToolsExtensions;
using Braveren.TaltaNia;


[Serializable]
internal class CDVDBucketAnchorSelectCommand : CBaseDVDBucketCommand, IDVDBucketAnchorSelectCommand
{
	#region member variables
	// Mandatory
	protected IList<uint> _anchorIndices = null;
	protected SelectionType? _anchorSelectionType;

	// Optional
	protected Int32? _instanceID;

    /// <summary>
    /// This is the value CustomCommandInfo reports as the position; this class has no setter for
    /// it.
    /// </summary>
    MTime _position;
	#endregion

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Select Anchor\""; } }
	public override string Description { get { return "\"Select Anchor\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(IDVDBucketAnchorSelectCommand); }
	#endregion

	#region constructors
	public CDVDBucketAnchorSelectCommand() : base()
	{
	}
	#endregion

	#region Implemented Methods
	public override bool OnIsInitialized()
	{
		// An empty list counts the same as a missing one. A caller passing zero indices gets a
		// command that is not ready, and CustomCommandInfo then throws.
		return base.OnIsInitialized() && _anchorIndices != null && _anchorIndices.Count > 0
			&& _anchorSelectionType.HasValue;
	}

	#endregion

	#region Public Methods
	/// <summary>
	/// The caller's list is stored by reference, not copied, so changing it after this call alters
	/// the indices the command holds.
	/// </summary>
	public virtual IList<uint> AnchorIndices
	{
		set
		{
			_anchorIndices = value;
		}
	}

	public virtual SelectionType AnchorSelectionType
	{
		set
		{
			_anchorSelectionType = value;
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
			return new CPositionCommandInfo(GetPublicType(), QuerySuccess(), UniqueId, Simulate, ExecutionMode, _position);
		}
	}
    #endregion
}
