/*
 * Collects the three brush values for a DVD button's normal, active and selected states and passes
 * them to the set-colors edit. Each value is set separately through a write-only property.
 * OnIsInitialized stays false until all three are non-null, so setting only two leaves the command
 * not ready. The can-do check returns the result of OnDoEditTitle for the same title.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CSetDVDButtonColorsTitleCommand : CBaseTitleCommand, ISetDVDButtonColorsTitleCommand
{
	#region instance variables

	/// <summary>
	/// These fields are reference-typed, so null, rather than a nullable wrapper, marks a color
	/// that has not been supplied yet.
	/// </summary>
	protected ISolidColorBrushParameterValue _NormalColor;
	protected ISolidColorBrushParameterValue _ActiveColor;
	protected ISolidColorBrushParameterValue _SelectedColor;

	#endregion

	#region construction/destruction

	public CSetDVDButtonColorsTitleCommand() : base()
	{
	}

	#endregion

	#region accessors

	public override bool ProvidesProgress => false;

	public override bool SubCommand => false;

	public override bool ProtectDocumentVesion => false;

	public override string Name => "\"Set DVD Button colors\"";

	public override string Description => "\"Set DVD Button colors\"";

	#region ISetDVDButtonColorsTitleCommand implementation

	public virtual ISolidColorBrushParameterValue NormalColor
	{
		set { _NormalColor = value; }
	}

	public virtual ISolidColorBrushParameterValue ActiveColor
	{
		set { _ActiveColor = value; }
	}

	public virtual ISolidColorBrushParameterValue SelectedColor
	{
		set { _SelectedColor = value; }
	}

	#endregion

	#endregion

	#region methods

	public override Type GetPublicType()
	{
		return typeof(ISetDVDButtonColorsTitleCommand);
	}

	public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		return this.OnDoEditTitle(iTitle);
	}

	public override bool OnIsInitialized()
	{
		return (_NormalColor != null && _ActiveColor != null && _SelectedColor != null);
	}

	#endregion

}
