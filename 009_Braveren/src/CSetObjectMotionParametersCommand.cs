/*
 * Carries one motion parameter change for a title object: the value, the 3D motion parameter it
 * targets, a time, the object id, and whether it runs as a sub-command. OnIsInitialized returns
 * true without checking any field, so readiness does not depend on which setters were called.
 * Unlike the other title commands here, SubCommand is chosen by the caller through IsSubCommand.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetObjectMotionParametersCommand : CBaseTitleCommand, ISetObjectMotionParametersCommand
{
	#region instance variables

	protected TitlerValue _TValue;
	protected TitlerMotion3DParameterID? _ParameterID;
	protected double? _Time;
	protected int? _IMGObjectID;
	protected bool? _IsSubCommand;

	#endregion

	#region construction/destruction

	public CSetObjectMotionParametersCommand() : base()
	{
	}

	#endregion

	#region accessors

	public override bool ProvidesProgress => false;

	/// <summary>
	/// Reads Nullable.Value, so querying SubCommand before IsSubCommand has been set throws
	/// InvalidOperationException.
	/// </summary>
	public override bool SubCommand => _IsSubCommand.Value;

	public override bool ProtectDocumentVesion => false;

	public override string Name => "\"Set Object Motion Parameters\"";

	public override string Description => "\"Set Object Motion Parameters\"";

	#region ISetObjectMotionParametersCommand implementation

	public virtual TitlerValue TValue
	{
		set { _TValue = value; }
	}

	public virtual TitlerMotion3DParameterID ParameterID
	{
		set { _ParameterID = value; }
	}

	public virtual double Time
	{
		set { _Time = value; }
	}

	public virtual int IMGObjectID
	{
		set { _IMGObjectID = value; }
	}

	public virtual bool IsSubCommand
	{
		set { _IsSubCommand = value; }
	}

	#endregion

	#endregion

	#region methods

	public override Type GetPublicType()
	{
		return typeof(ISetObjectMotionParametersCommand);
	}

	public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		return this.OnDoEditTitle(iTitle);
	}

	public override bool OnIsInitialized()
	{
		return true;
	}

	#endregion

}
