using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.AppFramework;

#region SequenceInsertGroupProjectCommand
/// <summary>
/// Group project insert identified by a record Guid.
/// </summary>
[Serializable]
class SequenceInsertGroupProjectCommand : SequenceInsertCommand, ISequenceInsertGroupProjectCommand
{
	/// <summary>
	/// Not included in the inherited checksum.
	/// </summary>
	protected Guid _id;

	public override bool ProvidesProgress
	{
		get { return false; }
	}

	/// <summary>
	/// if you set this flag to true, the consumer must ctor command with session command id
	/// Subcommand could only work with top level command together.
	/// </summary>
	public override bool SubCommand
	{
		get { return _isSubcommand; }
	}

	public override bool ProtectDocumentVesion
	{
		get { return false; }
	}

	public override string Name
	{
		get { return "\"Add Group Project\""; }
	}

	public override string Description
	{
		get { return "\"Add Group Project\""; }
	}

	public override Type GetPublicType()
	{
		return typeof(ISequenceInsertGroupProjectCommand);
	}

	public SequenceInsertGroupProjectCommand()
	{
	}

	public virtual Guid RecordGuid
	{
		set { _id = value; }
	}

	/// <summary>
	/// Always true, so the command can run with no items, position or track set.
	/// </summary>
	public override bool OnIsInitialized()
	{
		return true;
	}
}
#endregion
