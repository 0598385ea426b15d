/*
 * Holds the four coordinates that an adjust-selection-rectangle edit needs: a start point and a
 * mouse point, each given as separate X and Y values through write-only setters. The values sit in
 * nullable fields so that OnIsInitialized reports readiness only once all four have been assigned.
 * The command reports no progress, is not a sub-command, and its can-do check defers to
 * OnDoEditTitle.
 */
using System;
using Braveren.TaltaNia;

[Serializable]
internal partial class CAdjustSelectionRectangleTitleCommand : CBaseTitleCommand, IAdjustSelectionRectangleTitleCommand
{
	#region instance variables

	/// <summary>
	/// Null means the caller has not set this coordinate yet, while a set value of 0.0 still counts
	/// as present.
	/// </summary>
	protected double? _StartPositionX;
	protected double? _StartPositionY;
	protected double? _MousePositionX;
	protected double? _MousePositionY;

	#endregion

	#region construction/destruction

	public CAdjustSelectionRectangleTitleCommand() : base()
	{
	}

	#endregion

	#region accessors

	public override bool ProvidesProgress => false;

	public override bool SubCommand => false;

	public override bool ProtectDocumentVesion => false;

	public override string Name => "\"Adjust Selection Rectangle\"";

	public override string Description => "\"Adjust Selection Rectangle\"";

	#region IAdjustSelectionRectangleTitleCommand implementation

	public virtual double StartPositionX
	{
		set { _StartPositionX = value; }
	}

	public virtual double StartPositionY
	{
		set { _StartPositionY = value; }
	}

	public virtual double MousePositionX
	{
		set { _MousePositionX = value; }
	}

	public virtual double MousePositionY
	{
		set { _MousePositionY = value; }
	}

	#endregion

	#endregion

	#region methods

	public override Type GetPublicType()
	{
		return typeof(IAdjustSelectionRectangleTitleCommand);
	}

	public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		return this.OnDoEditTitle(iTitle);
	}

	public override bool OnIsInitialized()
	{
		return (_StartPositionX != null && _StartPositionY != null && _MousePositionX != null && _MousePositionY != null);
	}

	#endregion

}
