/*
 * A panel-source command with no state of its own: it only overrides the descriptive members,
 * reports no progress, takes its sub-command flag from the base's _isSub and publishes itself as
 * ISequencePanelSourceCommand_ResetShapes.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class SequencePanelSourceCommand_ResetShapes : SequencePanelSourceCommandBase, ISequencePanelSourceCommand_ResetShapes
{
    public override Boolean ProvidesProgress
    {
        get { return false; }
    }

    public override Boolean SubCommand
    {
        get { return _isSub; }
    }

    public override Boolean ProtectDocumentVesion
    {
        get { return false; }
    }

    public override String Name
    {
        // The quote marks are part of the returned name.
        get { return "\"panel source reset shapes\""; }
    }

    public override String Description
    {
        get { return "\"panel source reset shapes\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequencePanelSourceCommand_ResetShapes);
    }

    public SequencePanelSourceCommand_ResetShapes() : base()
    {
    }
}
