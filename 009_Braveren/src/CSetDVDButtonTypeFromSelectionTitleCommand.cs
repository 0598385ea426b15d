/*
 * Describes an edit that changes the type of the selected DVD button. The caller sets ButtonType,
 * which is stored as a nullable value so that OnIsInitialized is false until it is given.
 * ConvertToIMGButtonType translates it into the eDVDButtonType enum used by the edit code. The
 * command reports no progress and is not a sub-command.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetDVDButtonTypeFromSelectionTitleCommand : CBaseTitleCommand, ISetDVDButtonTypeFromSelectionTitleCommand
{
	#region instance variables

	protected DVDButtonType? _ButtonType;

	#endregion

	#region construction/destruction

	public CSetDVDButtonTypeFromSelectionTitleCommand() : base()
	{
	}

	#endregion

	#region accessors

	public override bool ProvidesProgress => false;

	public override bool SubCommand => false;

	public override bool ProtectDocumentVesion => false;

	public override string Name => "\"Set DVD Button Type\"";

	public override string Description => "\"Set DVD Button Type\"";

	#region ISetDVDButtonTypeFromSelectionTitleCommand implementation

	public virtual DVDButtonType ButtonType
	{
		set { _ButtonType = value; }
	}

	#endregion

	#endregion

	#region methods

	public override Type GetPublicType()
	{
		return typeof(ISetDVDButtonTypeFromSelectionTitleCommand);
	}

	public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		return this.OnDoEditTitle(iTitle);
	}

	public override bool OnIsInitialized()
	{
		return (_ButtonType != null);
	}

	/// <summary>
	/// Each of the six named button types maps to its own eDVDButtonType; for example, imageButton
	/// maps to eRegularByBounds. A value outside these, such as a cast integer, falls back to
	/// eRegular, the same result as basicButton.
	/// </summary>
	protected virtual eDVDButtonType ConvertToIMGButtonType(DVDButtonType ButtonType)
	{
		switch (ButtonType)
		{
			case DVDButtonType.basicButton:
				return eDVDButtonType.eRegular;

			case DVDButtonType.imageButton:
				return eDVDButtonType.eRegularByBounds;

			case DVDButtonType.alphaInsensitiveButton:
				return eDVDButtonType.eAlphaInsensitiveButton;

			case DVDButtonType.buttonWithSelector:
				return eDVDButtonType.eButtonWithSelector;

			case DVDButtonType.fullSelectorButton:
				return eDVDButtonType.eFullSelector;

			case DVDButtonType.imageSelectorButton:
				return eDVDButtonType.eImageSelector;

			default:
				return eDVDButtonType.eRegular;
		}
	}

	#endregion

}
