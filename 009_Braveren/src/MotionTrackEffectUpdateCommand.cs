/*
 * Gathers the effect ids, interpolation actions, duration and key snap tolerance for updating
 * effects on a motion track, plus its own sub-command flag. Callers set these through setters and
 * the two Set methods, which store what they are given and return true.
 */
using System;
using Braveren.TaltaNia;
using vfcore;

[Serializable]
class MotionTrackEffectUpdateCommand : BaseSequenceCommand, IMotionTrackEffectUpdateCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return _IsSub; } }
    public override bool ProtectDocumentVesion { get { return false; } }
    public override string Name { get { return "\"\""; } }
    public override string Description { get { return "\"\""; } }
    public override Type GetPublicType() { return typeof(IMotionTrackEffectUpdateCommand); }

    //
    // Summary:
    //     Set the duration for an editing effect
    public virtual MTime EffectDuration
    {
        set
        {
            _duration = value;
        }
    }
    //
    // Summary:
    //     Set the tolerance to compute nearby keyframes in a path.
    public virtual MTime KeySnapTolerance
    {
        set
        {
            _KeySnapTolerance = value;
        }
    }

    /// <summary>
    /// Pairs with the SubCommand getter above. This setter writes _IsSub, which the constructor
    /// starts at false, so the command stays top-level unless told otherwise.
    /// </summary>
    public virtual bool Subcommand
    {
        set
        {
            _IsSub = value;
        }
    }



    private ID[] _ids;
    private OperatorInterpolationAction[] _actions;
    private MTime _duration;
    private MTime _KeySnapTolerance;

    private bool _IsSub;



    public MotionTrackEffectUpdateCommand()
    {
        _IsSub = false;
    }

    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return true;
    }

    public override bool OnIsInitialized()
    {
        return true;
    }

    public virtual bool SetEffectIds(ID[] ids)
    {
        // The array is kept by reference, null included, so the caller's later changes to its
        // elements show through.
        _ids = ids;
        return true;
    }

    public virtual bool SetActions(OperatorInterpolationAction[] actions)
    {
        _actions = actions;
        return true;
    }
}
