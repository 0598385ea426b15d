/*
 * Gathers what a create-DVD-button-layers edit needs: a position, an insertion point given by
 * AfterObjectId and ParentId, and a list of RecordInsertInfo entries added one at a time through
 * AddInsertInfo. OnIsInitialized requires the position and at least one insert info. It does not
 * check AfterObjectId or ParentId, so those may stay null.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal partial class CCreateDVDButtonLayersTitleCommand : CBaseTitleCommand, ICreateDVDButtonLayersTitleCommand
{
	#region instance variables

	/// <summary>
	/// The list is created empty with the object, so AddInsertInfo can append to it without a null
	/// check. Entries keep the order in which they were added.
	/// </summary>
	private List<RecordInsertInfo> _insertInfos = new List<RecordInsertInfo>();
	protected double? _PositionX;
	protected double? _PositionY;
	protected int? _AfterObjectId;
	protected int? _ParentId;

	#endregion

	#region construction/destruction

	public CCreateDVDButtonLayersTitleCommand() : base()
	{
	}

	#endregion

	#region accessors

	public override bool ProvidesProgress => false;

	public override bool SubCommand => false;

	public override bool ProtectDocumentVesion => false;

	public override string Name => "\"Create DVD Button Layers\"";

	public override string Description => "\"Create DVD Button Layers\"";

	#region ICreateDVDButtonLayersTitleCommand implementation

	public virtual double PositionX
	{
		set { _PositionX = value; }
	}

	public virtual double PositionY
	{
		set { _PositionY = value; }
	}

	public virtual int AfterObjectId
	{
		set { _AfterObjectId = value; }
	}

	public virtual int ParentId
	{
		set { _ParentId = value; }
	}

	#endregion

	#endregion

	#region methods

	public override Type GetPublicType()
	{
		return typeof(ICreateDVDButtonLayersTitleCommand);
	}

	public override unsafe bool OnCanDoEditTitle(ColorPair* iTitle)
	{
		return this.OnDoEditTitle(iTitle);
	}

	public override bool OnIsInitialized()
	{
		return (_insertInfos != null && _insertInfos.Count > 0 && _PositionX != null && _PositionY != null);
	}

	#endregion

	/// <summary>
	/// Appends the entry without checking for duplicates and always returns true.
	/// </summary>
	public virtual bool AddInsertInfo(Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo info)
	{
		_insertInfos.Add(info);
		return true;
	}
}
