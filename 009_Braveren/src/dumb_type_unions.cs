/*
 * Several sequence edit commands that share one pattern: fixed identity properties, a public
 * interface type returned by GetPublicType, inputs passed through write-only setters, and an
 * OnIsInitialized override that decides readiness from which inputs were set. Nullable fields tell
 * "not given" apart from a zero or false value wherever readiness depends on them; plain fields
 * fall back to their defaults. SequenceSpeedCommand carries protected state and a checksum over
 * its inputs that derived time-freeze commands reuse. The morphing-transition command also holds
 * helpers that turn point lists into keyframe actions.
 */
using System;
using System.Collections.Generic;

// -------------------------------------
[Serializable]
internal class SequenceSetTimelineMarkInOut : BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceSetTimelineMarkInOut
//-------------------------------------
{
    // Private Members
    private Braveren.TaltaNia.MTime _markIn;
    /// <summary>
    /// Plain MTime fields, so an unset mark stays at the MTime default.
    /// </summary>
    private Braveren.TaltaNia.MTime _markOut;

    // Properties as defined in ISequenceSetTimelineMarkInOut:
    // inherited
    public override bool ProvidesProgress { get { return (false); } }
    public override bool SubCommand { get { return (false); } }
    public override bool ProtectDocumentVesion { get { return (false); } }
    /// <summary>
    /// Name and Description both return a string of two quote characters.
    /// </summary>
    public override string Name { get { return ("\"\""); } }
    public override string Description { get { return ("\"\""); } }
    public override Type GetPublicType() { return (typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceSetTimelineMarkInOut)); }

    public SequenceSetTimelineMarkInOut()
    {
    }

    public virtual Braveren.TaltaNia.MTime MarkIn { set { _markIn = value; } }
    public virtual Braveren.TaltaNia.MTime MarkOut { set { _markOut = value; } }

    // -----------------------------------------------------------
    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    // -----------------------------------------------------------
    {
        // Accepts any sequence, and initialization requires no input, so the mark values are not
        // validated here.
        return true;
    }

    // -----------------------------------------------------------
    public override bool OnIsInitialized()
    // -----------------------------------------------------------
    {
        return true;
    }

    // -----------------------------------------------------------
    public override bool CalculateCRC(ref uint crc)
    // -----------------------------------------------------------
    {
        // Returns true without touching crc, so the mark values do not change the checksum.
        return (true);
    }

};

// ----------------------------
[Serializable]
internal class SequenceSelectTransCommand : BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceSelectTransCommand
// ----------------------------
{
    // Private Members
    private Braveren.TaltaNia.MTime? _position = null;
    /// <summary>
    /// A plain uint, so an unset track reads as track 0, while the nullable position tells "unset"
    /// apart from "set".
    /// </summary>
    private uint _trackIndex;

    // Properties as defined in ISequenceSelectTransCommand:
    // inherited
    public override bool ProvidesProgress { get { return (false); } }
    public override bool SubCommand { get { return (false); } }
    public override bool ProtectDocumentVesion { get { return (false); } }
    public override string Name { get { return ("\"Sequence Select Transition Command\""); } }
    public override string Description { get { return ("\"Sequence Select Transition Command\""); } }
    public override Type GetPublicType() { return (typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceSelectTransCommand)); }

    public SequenceSelectTransCommand()
    {
    }

    /// <summary>
    /// Setting the position is what makes this command initialized.
    /// </summary>
    public virtual Braveren.TaltaNia.MTime Position { set { _position = value; } }
    public virtual uint TrackIndex { set { _trackIndex = value; } }


    // -----------------------------------------------------------
    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    // -----------------------------------------------------------
    {
        // Editability follows the base IsInitialized property, not any state of the given
        // sequence.
        return (this.IsInitialized);
    }

    // -----------------------------------------------------------
    public override bool OnIsInitialized()
    // -----------------------------------------------------------
    {
        // Only the position is required; the track index is not checked.
        return (_position != null);
    }
};

// -------------------------------------
[Serializable]
internal class SequenceAddLUTCommand : BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceAddLUTCommand
//-------------------------------------
{
    // Private Members
    private bool _isSubcommand = false;
    /// <summary>
    /// Null until GuidContent is set, and its presence alone decides readiness.
    /// </summary>
    private byte[] _guidArray = null;
    private string _file;

    // Properties as defined in ISequenceAddLUTCommand:
    // inherited
    public override bool ProvidesProgress { get { return (false); } }
    public override bool SubCommand { get { return (_isSubcommand); } }
    public override bool ProtectDocumentVesion { get { return (false); } }
    public override string Name { get { return ("\"Adjust Sequence\""); } }
    public override string Description { get { return ("\"Adjust Sequence\""); } }
    public override Type GetPublicType() { return (typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceAddLUTCommand)); }

    public SequenceAddLUTCommand()
    {
        _isSubcommand = false;
        _guidArray = null;
    }

    public virtual bool IsSubcommand { set { _isSubcommand = value; } }
    public virtual byte[] GuidContent { set { _guidArray = value; } }
    /// <summary>
    /// Stored but not part of the readiness check.
    /// </summary>
    public virtual string File { set { _file = value; } }

    // -----------------------------------------------------------
    public override bool OnIsInitialized()
    // -----------------------------------------------------------
    {
        // Ready once GuidContent has been set, even to an empty array; File is not checked.
        if (_guidArray != null)
        { return true; }
        else
        { return false; }
    }
}

// -------------------------------------
[Serializable]
internal class SequenceSpeedCommand : BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceSpeedCommand
//-------------------------------------
{
    // Properties as defined in ISequenceSpeedCommand:
    // inherited
    public override bool ProvidesProgress { get { return (false); } }
    /// <summary>
    /// Subcommand state comes from the protected flag set through IsSubcommand, and the derived
    /// time-freeze commands report it the same way.
    /// </summary>
    public override bool SubCommand { get { return (_isSubcommand); } }
    public override bool ProtectDocumentVesion { get { return (false); } }
    public override string Name { get { return ("\"SequenceSpeedCommand\""); } }
    public override string Description { get { return ("\"SequenceSpeedCommand\""); } }
    public override Type GetPublicType() { return (typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceSpeedCommand)); }

    public SequenceSpeedCommand()
    {
        _isSubcommand = false;
    }

    // Protected Members
    protected Braveren.TaltaNia.MTime? _frameLength = null;
    /// <summary>
    /// Nullable, so OnIsInitialized can tell unset inputs apart from zero. _frameLength is stored
    /// but is neither required nor hashed.
    /// </summary>
    protected Braveren.TaltaNia.MTime? _duration = null;
    protected Braveren.TaltaNia.MTime? _position = null;
    protected uint? _trackIndex = null;
    protected uint? _clipIndex = null;
    /// <summary>
    /// The list is held as the caller passed it, not copied, so later changes by the caller show
    /// through.
    /// </summary>
    protected IList<Braveren.TaltaNia.Commands.Sequence.SpeedSetCommandBase> _commandList = null;
    protected bool _isSubcommand = false;

    /// <summary>
    /// Each setter wraps its value into a nullable field, which marks that input as set.
    /// </summary>
    public virtual uint TrackIndex { set { _trackIndex = value; } }
    public virtual uint ClipIndex { set { _clipIndex = value; } }
    public virtual Braveren.TaltaNia.MTime FrameLength { set { _frameLength = value; } }
    public virtual IList<Braveren.TaltaNia.Commands.Sequence.SpeedSetCommandBase> CommandList { set { _commandList = value; } }
    public virtual bool IsSubcommand { set { _isSubcommand = value; } }

    // -----------------------------------------------------------
    public override bool OnIsInitialized()
    // -----------------------------------------------------------
    {
        // All five inputs must be set; frame length is optional.
        if ((_duration != null) &&
            (_position != null) &&
            (_trackIndex != null) &&
            (_clipIndex != null) &&
            (_commandList != null))
        {
            return (true);
        }
        return (false);
    }

    // -----------------------------------------------------------
    public override bool CanDo()
    // -----------------------------------------------------------
    {
        // Returns true whether or not the command is initialized.
        return (true);
    }

    // -----------------------------------------------------------
    public override bool CalculateCRC(ref uint crc)
    // -----------------------------------------------------------
    {
        // The base checksum is folded in first, and each later call feeds on the previous result,
        // so the order of these calls fixes the final value.
        base.CalculateCRC(ref crc);

        // Unset nullable values hash as their default. A uint hashes to its own value, so track
        // index 3 folds in 3, while an unset index and index 0 both fold in 0.
        crc = NativeMethods.UpdateCrc((uint)(_duration.GetValueOrDefault().GetHashCode()), crc);
        crc = NativeMethods.UpdateCrc((uint)(_position.GetValueOrDefault().GetHashCode()), crc);
        crc = NativeMethods.UpdateCrc((uint)(_trackIndex.GetValueOrDefault().GetHashCode()), crc);
        crc = NativeMethods.UpdateCrc((uint)(_clipIndex.GetValueOrDefault().GetHashCode()), crc);
        // Folds in the hash of each list entry; an unset list adds nothing.
        if (_commandList != null)
        {
            foreach (object cmd in _commandList)
            {
                // A null entry contributes 0 instead of throwing.
                crc = NativeMethods.UpdateCrc((uint)(cmd == null ? 0 : cmd.GetHashCode()), crc);
            }
        }

        // Keeps this object reachable until the native checksum calls have returned.
        GC.KeepAlive(this);
        return true;
    }

    /// <summary>
    /// The setter wraps the value into the nullable field, marking duration as given.
    /// </summary>
    public virtual MTime Duration
    {
        set { _duration = value; }
    }

    public virtual MTime Position
    {
        set { _position = value; }
    }
};

// -------------------------------------
[Serializable]
internal class SequenceClipRollingCommand : BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceClipRollingCommand
//-------------------------------------
{
    // Properties as defined in ISequenceClipRollingCommand:
    // inherited
    public override bool ProvidesProgress { get { return (false); } }
    public override bool SubCommand { get { return (false); } }
    public override bool ProtectDocumentVesion { get { return (false); } }
    public override string Name { get { return ("\"Clip Rolling\""); } }
    public override string Description { get { return ("\"Clip Rolling\""); } }
    public override Type GetPublicType() { return (typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceClipRollingCommand)); }

    // Protected Members
    protected int _rollingType;
    /// <summary>
    /// All inputs are plain values, so unset ones keep their defaults (0, false, the MTime
    /// default), and readiness never depends on them.
    /// </summary>
    protected Braveren.TaltaNia.MTime _shift;
    protected uint _trackIndex;
    protected uint _clipIndex;
    protected bool _isSimulate = false;

    public SequenceClipRollingCommand()
    {
    }

    public virtual int RollingType { set { _rollingType = value; } }
    public virtual Braveren.TaltaNia.MTime Shift { set { _shift = value; } }
    public virtual uint TrackIndex { set { _trackIndex = value; } }
    public virtual uint ClipIndex { set { _clipIndex = value; } }
    public virtual bool IsSimulate { set { _isSimulate = value; } }

    // -----------------------------------------------------------
    public override bool OnIsInitialized()
    // -----------------------------------------------------------
    {
        // Ready with no required input.
        return true;
    }

};

// -------------------------------------
[Serializable]
internal class SequenceInsertMorphingTransitionCommand : BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceInsertMorphingTransitionCommand
//-------------------------------------
{
    // Properties as defined in ISequenceInsertMorphingTransitionCommand:
    // inherited
    public override bool ProvidesProgress { get { return (false); } }
    public override bool SubCommand { get { return (false); } }
    public override bool ProtectDocumentVesion { get { return (false); } }
    public override string Name { get { return ("\"Insert Morphing Transition\""); } }
    public override string Description { get { return ("\"Insert Morphing Transition into Sequence\""); } }
    public override Type GetPublicType() { return (typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceInsertMorphingTransitionCommand)); }


    // Protected Members
    protected Guid? _dbRecordGuid = null;
    /// <summary>
    /// Nullable inputs separate "not given" from a given zero or false. Only the guid, default
    /// duration, track and position affect readiness.
    /// </summary>
    protected Braveren.TaltaNia.MTime? _defaultDuration = null;
    protected uint? _trackIndex = null;
    protected Braveren.TaltaNia.MTime? _position = null;
    protected bool? _switchInOut = null;
    protected int? _snapFrames = null;
    protected int? _presetID = null;
    protected bool? _isDynamic = null;
    protected bool? _CheckSelection = null;
    /// <summary>
    /// The point lists are kept as the caller passed them, without copying.
    /// </summary>
    protected List<System.Windows.Point> _startFrameAdjustPointList = null;
    protected List<System.Windows.Point> _endFrameAdjustPointList = null;

    public SequenceInsertMorphingTransitionCommand()
    {
    }

    /// <summary>
    /// Stored only; none of these setters affect OnIsInitialized.
    /// </summary>
    public virtual int SnapFrames { set { _snapFrames = value; } }
    public virtual bool SwitchInOut { set { _switchInOut = value; } }

    public virtual int PresetID { set { _presetID = value; } }
    public virtual bool IsDynamic { set { _isDynamic = value; } }
    public virtual bool CheckSelection { set { _CheckSelection = value; } }
    public virtual System.Collections.Generic.List<System.Windows.Point> StartFrameAdjustPointList { set { _startFrameAdjustPointList = value; } }
    public virtual System.Collections.Generic.List<System.Windows.Point> EndFrameAdjustPointList { set { _endFrameAdjustPointList = value; } }


    // -----------------------------------------------------------
    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    // -----------------------------------------------------------
    {
        return true;
    }

    // -----------------------------------------------------------
    public override bool OnIsInitialized()
    // -----------------------------------------------------------
    {
        // Needs a guid and a default duration above MTime.Zero, and track and position must be
        // either both set or both unset. Example: a position set without a track gives false,
        // while neither set gives true.
        if ((_dbRecordGuid != null) &&
            (_defaultDuration != null) && (_defaultDuration.Value > Braveren.TaltaNia.MTime.Zero) &&
            (_trackIndex.HasValue == _position.HasValue))
        {
            return true;
        }
        return false;
    }



    // -----------------------------------------------------------
    private void AddDoubleValueKeyFrameAction(double value, double time, int parameterID, ref System.Collections.Generic.List<Braveren.TaltaNia.OperatorInterpolationAction> actionList)
    // -----------------------------------------------------------
    {
        // Creates the list when the caller passed null; because it is passed by ref, the caller
        // receives the new list.
        if (actionList == null)
        {
            actionList = new List<Braveren.TaltaNia.OperatorInterpolationAction>();
        }

        Braveren.TaltaNia.OperatorInterpolationAction action = new Braveren.TaltaNia.OperatorInterpolationAction();
        // Each action adds one keyframe for a single parameter ID.
        action.type = Braveren.TaltaNia.OperatorInterpolationActionType.AddKeyframe;

        Braveren.TaltaNia.Keyframe keyFrame;

        Braveren.TaltaNia.TypedParameterValue<double> doubleValue = new Braveren.TaltaNia.TypedParameterValue<double>(Braveren.TaltaNia.ParameterType.Double, value);
        Braveren.TaltaNia.MTime timeValue;
        // The double goes through MTime's explicit conversion; the caller in this class passes the
        // point's index.
        timeValue = (Braveren.TaltaNia.MTime)time;
        Braveren.TaltaNia.ParameterPoint pp = new Braveren.TaltaNia.ParameterPoint(doubleValue, timeValue);
        // The keyframe is frame aligned, with no value interpolation and linear time
        // interpolation.
        pp.ParameterPointTimeType = Braveren.TaltaNia.ParameterPointTimeTypes.FrameAligned;
        keyFrame = new Braveren.TaltaNia.Keyframe(pp,
                                                         null,
                                                         Braveren.TaltaNia.InterpolationTypes.None,
                                                         Braveren.TaltaNia.TimeInterpolation.linear);
        action.key = keyFrame;
        action.ParameterID = parameterID;
        actionList.Add(action);
    }

    // -----------------------------------------------------------
    private void GetPointListInterpolationAction(System.Collections.Generic.List<System.Windows.Point> pointList, int XParameterID, int YParameterID, ref System.Collections.Generic.List<Braveren.TaltaNia.OperatorInterpolationAction> actionList)
    // -----------------------------------------------------------
    {
        if (actionList == null)
        {
            actionList = new List<Braveren.TaltaNia.OperatorInterpolationAction>();
        }

        // pointList must not be null, since reading Count on null throws.
        for (int i = 0; i < pointList.Count; i++)
        {
            System.Windows.Point p = pointList[i];
            // Point i is placed at time i, so three points give six actions, X then Y, at times 0,
            // 0, 1, 1, 2 and 2.
            double frameTime = 0 + i;
            AddDoubleValueKeyFrameAction(p.X, frameTime, XParameterID, ref actionList);
            p = pointList[i];
            AddDoubleValueKeyFrameAction(p.Y, frameTime, YParameterID, ref actionList);
        }
    }

    /// <summary>
    /// Setting the guid marks it present, which is one of the readiness requirements.
    /// </summary>
    public virtual Guid DbRecordGuid
    {
        set { _dbRecordGuid = value; }
    }

    /// <summary>
    /// Must be set to a value above MTime.Zero for the command to be ready.
    /// </summary>
    public virtual MTime DefaultDuration
    {
        set { _defaultDuration = value; }
    }

    /// <summary>
    /// Position and TrackIndex are paired for readiness: set both or neither.
    /// </summary>
    public virtual MTime Position
    {
        set { _position = value; }
    }

    public virtual uint TrackIndex
    {
        set { _trackIndex = value; }
    }
};
