using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.AppFramework;

#region SequenceStuffInsertCommand
/// <summary>
/// Sequence stuff insert command
/// </summary>
[Serializable]
class SequenceStuffInsertCommand : SequenceInsertCommand, ISequenceStuffInsertCommand
{
	/// <summary>
	/// These settings are only stored and are not part of the checksum inherited from the base.
	/// </summary>
	protected bool _replaceDefaultTitleString;
	protected bool _isGraphStuff;
	protected string _uniqueName;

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
		// Uses the shared subcommand flag set through IsSubcommand.
		get { return _isSubcommand; }
	}

	public override bool ProtectDocumentVesion
	{
		get { return false; }
	}

	public override string Name
	{
		get { return "\"Add Stuff\""; }
	}

	public override string Description
	{
		get { return "\"Add Stuff\""; }
	}

	public override Type GetPublicType()
	{
		return typeof(ISequenceStuffInsertCommand);
	}

	/// <summary>
	/// Starts with title replacement off, not graph stuff, and no unique name.
	/// </summary>
	public SequenceStuffInsertCommand()
	{
		_replaceDefaultTitleString = false;
		_isGraphStuff = false;
		_uniqueName = null;
	}

	public virtual bool IsGraphStuff
	{
		set { _isGraphStuff = value; }
	}


	public virtual bool ReplaceDefaultTitleString
	{
		set { _replaceDefaultTitleString = value; }
	}

	public virtual string UniqueName
	{
		set { _uniqueName = value; }
	}
}
#endregion SequenceStuffInsertCommand
