/*
 * Describes an edit that sets the highlight style of the selected DVD button. The caller assigns
 * ButtonHighlight, which is kept in a nullable field so that OnIsInitialized stays false until it
 * is given. ConvertToIMGButtonHighlightType turns the public DVDButtonHighlightType into the
 * eDVDHighlightType used by the edit code.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetDVDButtonHighlightFromSelectionTitleCommand : CBaseTitleCommand, ISetDVDButtonHighlightFromSelectionTitleCommand
{
	#region instance variables

	protected DVDButtonHighlightType? _ButtonHighlight;

	#endregion

	#region construction/destruction

	public CSetDVDButtonHighlightFromSelectionTitleCommand() : base()
	{
	}

	#endregion

	#region accessors

	public override bool ProvidesProgress => false;

	public override bool SubCommand => false;

	public override bool ProtectDocumentVesion => false;

	public override string Name => "\"Set DVD Button Highlight\"";

	public override string Description => "\"Set DVD Button Highlight\"";

	#region ISetDVDButtonHighlightFromSelectionTitleCommand implementation

	public virtual DVDButtonHighlightType ButtonHighlight
	{
		set { _ButtonHighlight = value; }
	}

	#endregion

	#endregion

	#region methods

	public override Type GetPublicType()
	{
		return typeof(ISetDVDButtonHighlightFromSelectionTitleCommand);
	}

	public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		return this.OnDoEditTitle(iTitle);
	}

	public override bool OnIsInitialized()
	{
		return (_ButtonHighlight != null);
	}

	/// <summary>
	/// Maps portion, plus and full to ePortion, ePlus and eFull. Any other value, such as an
	/// integer cast to the enum, falls back to ePortion, which is the same result as portion.
	/// </summary>
	protected virtual eDVDHighlightType ConvertToIMGButtonHighlightType(DVDButtonHighlightType ButtonHighlight)
	{
		switch (ButtonHighlight)
		{
			case DVDButtonHighlightType.portion:
				return eDVDHighlightType.ePortion;

			case DVDButtonHighlightType.plus:
				return eDVDHighlightType.ePlus;

			case DVDButtonHighlightType.full:
				return eDVDHighlightType.eFull;

			default:
				return eDVDHighlightType.ePortion;
		}
	}

	#endregion

}
