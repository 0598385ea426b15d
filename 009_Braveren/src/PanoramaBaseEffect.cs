using System;
using Braveren.TaltaNia;
using vfcore;

/// <summary>
/// Base for the panorama commands. It holds the operator id and the track and clip indices, and
/// every edit check here passes.
/// </summary>
[Serializable]
abstract class PanoramaBaseEffect : BaseSequenceCommand, IPanoramaBaseEffect
{

    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return true;
    }


    public override bool OnIsInitialized()
    {
        return true;
    }
    //
    // Summary:
    //     Sets the operator type id in command.
    public virtual OperatorId EffectOperatorId
    {
        set
        {
            this._effectOperatorId = value;
        }
    }

    //
    // Summary:
    //     Sets the track index in command.
    public virtual uint TrackIndex
    {
        set
        {
            _trackIndex = value;
        }
    }

    //
    // Summary:
    //     Sets the clip index in command.
    public virtual uint ClipIndex
    {
        set
        {
            _clipIndex = value;
        }
    }

    protected OperatorId _effectOperatorId;
    /// <summary>
    /// Nullable, so an index that was never set stays null and can be told apart from index 0.
    /// </summary>
    protected uint? _trackIndex;
    protected uint? _clipIndex;
}
