/*
 * Carries the track, clip, effect operator id, preset id, name and motion flag for adding an
 * effect to a motion track clip, all set through write-only properties. It runs as a sub-command
 * only when the inherited _IsSub flag says so. Both edit checks report true without reading the
 * sequence.
 */
using System;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
class MotionTrackEffectAddCommand : BaseSequenceSubCommand, IMotionTrackEffectAddCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return _IsSub; } }
    public override bool ProtectDocumentVesion { get { return false; } }
    public override string Name { get { return "\"MotionTrackEffectAddCommand\""; } }
    public override string Description { get { return "\"MotionTrackEffectAddCommand\""; } }
    public override Type GetPublicType() { return typeof(IMotionTrackEffectAddCommand); }

    public virtual uint TrackIndex
    {
        set
        {
            _trackIndex = value;
        }
    }
    public virtual uint ClipIndex
    {
        set
        {
            _clipIndex = value;
        }
    }
    public virtual OperatorId EffectID
    {
        set
        {
            _effectID = value;
        }
    }
    public virtual int PresetID
    {
        set
        {
            _presetID = value;
        }
    }
    public virtual string EffectName
    {
        set
        {
            _effectName = value;
        }
    }
    public virtual bool IsMotionEffect
    {
        set
        {
            _isMotionEffect = value;
        }
    }

    private uint _trackIndex;
    private uint _clipIndex;
    private OperatorId _effectID;
    private int _presetID;
    private string _effectName;
    private bool _isMotionEffect;

    public MotionTrackEffectAddCommand()
    {
        // By default there is no name and the effect counts as a motion effect, so callers adding
        // any other kind of effect must set IsMotionEffect to false. The indices and preset id
        // start at zero.
        _effectName = null;
        _isMotionEffect = true;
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
