/*
 * Describes an edit that turns the selected DVD buttons back into layers. It takes no parameters,
 * so OnIsInitialized always returns true and the command is ready as soon as it is constructed. It
 * reports no progress, is not a sub-command, and its can-do check returns OnDoEditTitle's result.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CRemoveDVDButtonFromSelectionTitleCommand : CBaseTitleCommand, IRemoveDVDButtonFromSelectionTitleCommand
{
	#region construction/destruction

	public CRemoveDVDButtonFromSelectionTitleCommand() : base()
	{
	}

	#endregion

	#region accessors

	public override bool ProvidesProgress => false;

	public override bool SubCommand => false;

	public override bool ProtectDocumentVesion => false;

	public override string Name => "\"Turn Selected DVD Buttons in Layers\"";

	public override string Description => "\"Turn Selected DVD Buttons in Layers\"";

	#region methods

	public override Type GetPublicType()
	{
		return typeof(IRemoveDVDButtonFromSelectionTitleCommand);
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

	#endregion
}
