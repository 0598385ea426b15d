/*
 * Two sequence commands whose inputs arrive through write-only setters and are stored in private
 * fields. Both report themselves initialized without checking anything, and neither is a
 * subcommand. SetTrackRangeCommand also accepts any sequence in OnCanDoEditSequence.
 */
using System;

using Braveren.TaltaNia.Commands.Sequence;

// -------------------------------------
[Serializable]
internal class SetTrackRangeCommand : BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISetTrackRangeCommand
//-------------------------------------
{
    // Properties as defined in ISetTrackRangeCommand:
    // inherited
    public override bool ProvidesProgress { get { return (false); } }
    public override bool SubCommand { get { return (false); } }
    public override bool ProtectDocumentVesion { get { return (false); } }
    public override string Name { get { return ("\"SetTrackRangeCommand\""); } }
    public override string Description { get { return ("\"SetTrackRangeCommand\""); } }
    public override Type GetPublicType() { return (typeof(Braveren.TaltaNia.Commands.Sequence.ISetTrackRangeCommand)); }

    public SetTrackRangeCommand()
    {
    }

    // -----------------------------------------------------------
    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    // -----------------------------------------------------------
    {
        // Returns true for any sequence pointer, including null, without reading it.
        return true;
    }

    // -----------------------------------------------------------
    public override bool OnIsInitialized()
    // -----------------------------------------------------------
    {
        // The fields are plain values, so an unset track index reads as 0 and an unset value as
        // the MTime default; neither is checked.
        return true;
    }

    /// <summary>
    /// Write-only: the stored values are read only through the private fields.
    /// </summary>
    public virtual uint TrackIndex { set { _trackIndex = value; } }
    public virtual Braveren.TaltaNia.MTime Value { set { _value = value; } }

    private uint _trackIndex;
    private Braveren.TaltaNia.MTime _value;
};

// -------------------------------------
[Serializable]
internal class SetExportStateCommand : BaseSequenceCommand, Braveren.TaltaNia.ISetExportStateCommand
//-------------------------------------
{
    // Properties as defined in ISetExportStateCommand:
    // inherited
    public override bool ProvidesProgress { get { return (false); } }
    public override bool SubCommand { get { return (false); } }
    public override bool ProtectDocumentVesion { get { return (false); } }
    public override string Name { get { return ("\"Set Export\""); } }
    public override string Description { get { return ("\"Set Export\""); } }
    public override Type GetPublicType() { return (typeof(Braveren.TaltaNia.ISetExportStateCommand)); }

    // Private Members
    private bool _isExport;

    public SetExportStateCommand()
    {
        // Export state starts false until IsExport is set.
        _isExport = false;
    }

    public virtual bool IsExport { set { _isExport = value; } }

    // -----------------------------------------------------------
    public override bool OnIsInitialized()
    // -----------------------------------------------------------
    {
        // Ready whether or not IsExport was ever set.
        return true;
    }
};
