/*
 * Holds which effect to remove from a motion track clip: the track and clip indices and the
 * operator position, each given through a setter with no getter. Sub-command status follows the
 * inherited _IsSub flag, and both edit checks answer true.
 */
using System;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
class MotionTrackEffectRemoveCommand : BaseSequenceSubCommand, IMotionTrackEffectRemoveCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return _IsSub; } }
    public override bool ProtectDocumentVesion { get { return false; } }
    public override string Name { get { return "\"MotionTrackEffectRemoveCommand\""; } }
    public override string Description { get { return "\"MotionTrackEffectRemoveCommand\""; } }
    public override Type GetPublicType() { return typeof(IMotionTrackEffectRemoveCommand); }


    //
    // Summary:
    //     Set the track index for the clip of which will remove effect.
    public virtual uint TrackIndex
    {
        set
        {
            _trackIndex = value;
        }
    }
    //
    // Summary:
    //     Set the clip index.
    public virtual uint ClipIndex
    {
        set
        {
            _clipIndex = value;
        }
    }
    //
    // Summary:
    //     Sets the position of the motion operator.
    public virtual int Position
    {
        set
        {
            _position = value;
        }
    }

    private uint _trackIndex;
    private uint _clipIndex;
    /// <summary>
    /// Signed, unlike the two indices. The constructor sets nothing, so all three start at zero and
    /// an unset command points at track 0, clip 0, position 0.
    /// </summary>
    private int _position;

    public MotionTrackEffectRemoveCommand()
    {
    }

    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return true;
    }

    public override bool OnIsInitialized()
    {
        return true;
    }
}
