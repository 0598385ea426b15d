/*
 * An insert command for narration, reusing the base insert state but reporting its own name and
 * public type.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.AppFramework;

#region SequenceInsertNarrationCommand
/// <summary>
/// Sequence Insert Narration Command
/// </summary>
[Serializable]
class SequenceInsertNarrationCommand : SequenceInsertCommand, ISequenceInsertNarrationCommand
{
	public override bool ProvidesProgress
	{
		get { return false; }
	}


	public override bool SubCommand
	{
		// This is always false, so the inherited IsSubcommand setter has no effect here.
		get { return false; }
	}

	public override bool ProtectDocumentVesion
	{
		get { return false; }
	}

	public override string Name
	{
		get { return "\"Add Narration\""; }
	}

	public override string Description
	{
		get { return "\"Add Narration\""; }
	}

	public override Type GetPublicType()
	{
		return typeof(ISequenceInsertNarrationCommand);
	}

	/// <summary>
	/// ctor
	/// </summary>
	public SequenceInsertNarrationCommand()
	{

	}
	public override bool OnIsInitialized()
	{
		// Readiness needs at least one insert info and an assigned position; unlike the base
		// check, no track index or new-track name is required.
		return (_insertInfos.Count > 0
			&& _position.IsAssigned);
	}
}
#endregion SequenceInsertNarrationCommand
