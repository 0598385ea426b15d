/*
 * A panel-source command that stores a mark-in and a mark-out time through write-only properties;
 * both start as MTime.Unassigned, so a bound that is never set keeps that value.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class SequencePanelSourceCommand_SetMarkInOut : SequencePanelSourceCommandBase, ISequencePanelSourceCommand_SetMarkInOut
{
    private MTime _markIn = MTime.Unassigned;
    /// <summary>
    /// Neither setter compares the two times, so a mark-out earlier than the mark-in is stored as
    /// given.
    /// </summary>
    private MTime _markOut = MTime.Unassigned;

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
        // Name and Description return the same quoted text.
        get { return "\"set mark in/out\""; }
    }

    public override String Description
    {
        get { return "\"set mark in/out\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequencePanelSourceCommand_SetMarkInOut);
    }

    public SequencePanelSourceCommand_SetMarkInOut() : base()
    {
    }

    public virtual MTime MarkIn
    {
        set { _markIn = value; }
    }

    public virtual MTime MarkOut
    {
        set { _markOut = value; }
    }
}
