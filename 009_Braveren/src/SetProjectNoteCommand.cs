/*
 * Holds a list of project notes to store on a sequence. The edit check always allows the edit and
 * OnIsInitialized always returns true, so the notes may still be null when the command runs.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework;
using Braveren.TaltaNia;

// ReSharper disable EmptyConstructor
// ReSharper disable CheckNamespace

[Serializable]
internal class SetProjectNoteCommand : BaseSequenceCommand, ISetProjectNoteCommand
{
	// mandatory
	private List<ProjectNote> _projectNotes;

	#region Overrides
	public override Boolean ProvidesProgress { get { return false; } }
	public override Boolean SubCommand { get { return false; } }
	public override Boolean ProtectDocumentVesion { get { return false; } }
	#endregion

	#region BaseCommand Members
	public override string Name { get { return "\"Set ProjectNote\""; } }
	public override string Description { get { return "\"Set ProjectNote\""; } }
	#endregion

	#region RemoteObjectBase
	public override Type GetPublicType() { return typeof(ISetProjectNoteCommand); }
	#endregion

	#region constructors
	public SetProjectNoteCommand()
	{
	}
	#endregion

	#region Inherited Methods
	public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
	{
		return true;
	}

	public override bool OnIsInitialized()
	{
		return true;
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// The list is kept by reference, so notes the caller adds to it later become part of what the
	/// command holds.
	/// </summary>
	public virtual List<ProjectNote> ProjectNotes
	{
		set
		{
			_projectNotes = value;
		}
	}
	#endregion

}
