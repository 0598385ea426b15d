/*
 * A panel-source command that stores one unsigned mask type, zero until MaskType is set; its other
 * members only describe the command and report no progress or version protection.
 */
using System;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class SequencePanelSourceCommand_SetType : SequencePanelSourceCommandBase, ISequencePanelSourceCommand_SetType
{
    private UInt32 _maskType = 0;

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
        get { return "\"set mask type\""; }
    }

    public override String Description
    {
        get { return "\"set mask type\""; }
    }

    public override Type GetPublicType()
    {
        return typeof(ISequencePanelSourceCommand_SetType);
    }

    public SequencePanelSourceCommand_SetType() : base()
    {
    }

    /// <summary>
    /// Write-only and unchecked: any 32-bit value, zero included, is kept.
    /// </summary>
    public virtual UInt32 MaskType
    {
        set { _maskType = value; }
    }
}
