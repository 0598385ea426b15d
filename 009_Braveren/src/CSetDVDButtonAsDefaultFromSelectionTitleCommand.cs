/*
 * Describes an edit that sets or clears the default flag on the selected DVD button. IsDefault is
 * written through a setter into a nullable bool, and OnIsInitialized reports true once any value,
 * false included, has been assigned. The command reports no progress, is not a sub-command, and
 * defers its can-do check to OnDoEditTitle.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetDVDButtonAsDefaultFromSelectionTitleCommand : CBaseTitleCommand, ISetDVDButtonAsDefaultFromSelectionTitleCommand
{
	#region instance variables

	protected bool? _IsDefault;

	#endregion

	#region construction/destruction

	public CSetDVDButtonAsDefaultFromSelectionTitleCommand() : base()
	{
	}

	#endregion

	#region accessors

	public override bool ProvidesProgress => false;

	public override bool SubCommand => false;

	public override bool ProtectDocumentVesion => false;

	public override string Name => "\"Set DVD Button as default\"";

	public override string Description => "\"Set DVD button as default\"";

	#region ISetDVDButtonAsDefaultFromSelectionTitleCommand implementation

	public virtual bool IsDefault
	{
		set { _IsDefault = value; }
	}

	#endregion

	#endregion

	#region methods

	public override Type GetPublicType()
	{
		return typeof(ISetDVDButtonAsDefaultFromSelectionTitleCommand);
	}

	public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		return this.OnDoEditTitle(iTitle);
	}

	public override bool OnIsInitialized()
	{
		return (_IsDefault != null);
	}

	#endregion

}
