/*
 * A sequence command that stores an edit id and reports itself initialized and able to edit any
 * sequence; unlike the static-source commands, its can-edit check answers true without running the
 * edit, and it is never a sub-command.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class SequenceSetIsEditCommand : BaseSequenceCommand, ISequenceSetIsEditCommand
{
    private Guid _id = new Guid();

    public override Boolean ProvidesProgress
    {
        get { return false; }
    }

    public override Boolean SubCommand
    {
        get { return false; }
    }

    public override Boolean ProtectDocumentVesion
    {
        get { return false; }
    }

    public override String Name
    {
        get { return "\"Set Sequence Is Edit\""; }
    }

    public override String Description
    {
        get { return "\"Set Sequence Is Edit\""; }
    }

    public SequenceSetIsEditCommand() : base()
    {
    }

    public override unsafe Boolean OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        // Answers true for any handle, null included, because the argument is not read.
        return true;
    }

    public override Boolean OnIsInitialized()
    {
        return true;
    }

    public override Type GetPublicType()
    {
        return typeof(ISequenceSetIsEditCommand);
    }

    public virtual Guid EditID
    {
        set { _id = value; }
    }
}
