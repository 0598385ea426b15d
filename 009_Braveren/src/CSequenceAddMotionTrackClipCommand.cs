/*
 * Collects the inputs for adding a motion clip to a track: the indices, motion guid, timing
 * values, insert info and per-operator interpolation actions. Each is set through write-only
 * members before the command runs. Effects go into a dictionary that the constructor creates, so
 * InsertEffect can be called at once. Both edit checks report true without looking at the
 * sequence.
 */
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using vfcore;

[Serializable]
class CSequenceAddMotionTrackClipCommand : BaseSequenceCommand, ISequenceAddMotionTrackClipCommand
{
    public override bool ProvidesProgress { get { return false; } }
    public override bool SubCommand { get { return false; } }
    public override bool ProtectDocumentVesion { get { return false; } }
    public override string Name { get { return "\"\""; } }
    public override string Description { get { return "\"\""; } }
    public override Type GetPublicType() { return typeof(ISequenceAddMotionTrackClipCommand); }

    private uint _trackIndex;
    private uint _clipIndex;
    private string _trackName;
    private Guid _guid;
    private ID _targetID;
    private MTime _duration;
    private MTime _KeySnapTolerance;
    /// <summary>
    /// Held as object even though SetInsertInfo only stores a RecordInsertInfo, so anything reading
    /// it back must cast it.
    /// </summary>
    private object _insertInfo;
    private Dictionary<OperatorId, OperatorInterpolationAction[]> _effects;
    private MTime _recIn;

    public CSequenceAddMotionTrackClipCommand()
    {
        _effects = new Dictionary<OperatorId, OperatorInterpolationAction[]>();
    }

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
    public virtual MTime EffectDuration
    {
        set
        {
            _duration = value;
        }
    }
    public virtual MTime KeySnapTolerance
    {
        set
        {
            _KeySnapTolerance = value;
        }
    }
    public virtual MTime RecIn
    {
        set
        {
            _recIn = value;
        }
    }

    public virtual void SetMotionGuid(Guid guid)
    {
        _guid = guid;
    }

    public virtual void SetInsertInfo(RecordInsertInfo info)
    {
        _insertInfo = info;
    }

    public virtual bool InsertEffect(OperatorId operatorId, OperatorInterpolationAction[] actions)
    {
        // Keys must be unique. A second call with an operatorId already present throws
        // ArgumentException from Dictionary.Add, so only calls that do not throw return true. The
        // actions array is kept by reference.
        _effects.Add(operatorId, actions);
        return true;
    }

    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return true;
    }

    public override bool OnIsInitialized()
    {
        return true;
    }

    public virtual string TrackName
    {
        set { _trackName = value; }
    }
}
