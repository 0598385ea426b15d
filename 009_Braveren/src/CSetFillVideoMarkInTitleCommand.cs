/*
 * Carries the detail id and mark-in value for an edit that sets a fill video's mark-in. Both
 * values are written through setters into nullable fields, and OnIsInitialized is true only when
 * both are present. A mark-in of 0.0 therefore counts as set, but a missing detail id does not.
 * The can-do check returns OnDoEditTitle's result.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetFillVideoMarkInTitleCommand : CBaseTitleCommand, ISetFillVideoMarkInTitleCommand
{
	#region instance variables

	protected int? _DetailId;
	protected double? _MarkIn;

	#endregion

	#region construction/destruction

	public CSetFillVideoMarkInTitleCommand() : base()
	{
	}

	#endregion

	#region accessors

	public override bool ProvidesProgress => false;

	public override bool SubCommand => false;

	public override bool ProtectDocumentVesion => false;

	public override string Name => "\"Set Fill Video MarkIn\"";

	public override string Description => "\"Set Fill Video MarkIn\"";

	#region ISetFillVideoMarkInTitleCommand implementation

	public virtual int DetailId
	{
		set { _DetailId = value; }
	}

	public virtual double MarkIn
	{
		set { _MarkIn = value; }
	}

	#endregion

	#endregion

	#region methods

	public override Type GetPublicType()
	{
		return typeof(ISetFillVideoMarkInTitleCommand);
	}

	public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		return this.OnDoEditTitle(iTitle);
	}

	public override bool OnIsInitialized()
	{
		return (_DetailId != null && _MarkIn != null);
	}

	#endregion

}
