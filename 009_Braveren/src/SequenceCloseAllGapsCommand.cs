/*
 * Holds the track, uTrack, on which all gaps are to be closed; both edit checks answer true.
 */
using System;
using Braveren.TaltaNia.Commands.Sequence;
using vfcore;

[Serializable]
class SequenceCloseAllGapsCommand : BaseSequenceCommand, ISequenceCloseAllGapsCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }
    public override string Name { get { return "\"Close All Gaps\""; } }
    public override string Description { get { return "\"Close All Gaps\""; } }
    public override Type GetPublicType() { return typeof(ISequenceCloseAllGapsCommand); }

    /// <summary>
    /// Starts at zero until uTrack is set.
    /// </summary>
    private uint _uTrack;

    public virtual uint uTrack
    {
        set
        {
            _uTrack = value;
        }
    }

    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return true;
    }

    public override bool OnIsInitialized()
    {
        return true;
    }

    public override bool CalculateCRC(ref uint crc)
    {
        // Reports success without changing crc, so this command adds nothing to the checksum and
        // the ref value comes back as it was passed in.
        return true;
    }
}
