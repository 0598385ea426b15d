/*
 * Describes an edit that turns the selected layers into a DVD button of a chosen type. The caller
 * sets ButtonType, which is stored as a nullable value so that OnIsInitialized stays false until
 * it is given. ConvertToIMGButtonType translates the public DVDButtonType into the eDVDButtonType
 * enum used by the edit code.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CCreateDVDButtonFromSelectionTitleCommand : CBaseTitleCommand, ICreateDVDButtonFromSelectionTitleCommand
{
	#region instance variables

	protected DVDButtonType? _ButtonType;

	#endregion

	#region construction/destruction

	public CCreateDVDButtonFromSelectionTitleCommand() : base()
	{
	}

	#endregion

	#region accessors

	public override bool ProvidesProgress => false;

	public override bool SubCommand => false;

	public override bool ProtectDocumentVesion => false;

	public override string Name => "\"Turn Selected Layers Into DVD Button\"";

	public override string Description => "\"Turn Selected Layers Into DVD Button\"";

	#region ICreateDVDButtonFromSelectionTitleCommand implementation

	public virtual DVDButtonType ButtonType
	{
		set { _ButtonType = value; }
	}

	#endregion

	#endregion

	#region methods

	public override Type GetPublicType()
	{
		return typeof(ICreateDVDButtonFromSelectionTitleCommand);
	}

	public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		// The can-do check returns whatever OnDoEditTitle returns for the same title pointer.
		return this.OnDoEditTitle(iTitle);
	}

	public override bool OnIsInitialized()
	{
		return (_ButtonType != null);
	}

	/// <summary>
	/// Maps each public button type case by case. Any value outside the listed cases, such as an
	/// integer cast to the enum, falls back to eRegular.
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
				return eDVDButtonType.eFullSelector;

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
