/*
 * Two time-freeze commands built on SequenceSpeedCommand, which holds the shared nullable track,
 * clip, position, duration and command-list fields. Each one overrides the identity properties and
 * returns its own public interface type from GetPublicType. Each also narrows which inputs must be
 * set before it counts as initialized. The delete variant checks its ability to run through Do
 * instead of the unconditional CanDo of the base.
 */
using System;

using Braveren.TaltaNia.Commands.Sequence;


// -------------------------------------
[Serializable]
internal class SequenceTimeFreezeCommand : SequenceSpeedCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceTimeFreezeCommand
//-------------------------------------
{
    // Properties as defined in ISequenceTimeFreezeCommand:
    // inherited
    public override bool ProvidesProgress { get { return (false); } }
    /// <summary>
    /// Reports the inherited _isSubcommand flag, which the base IsSubcommand setter can change
    /// after construction.
    /// </summary>
    public override bool SubCommand { get { return (_isSubcommand); } }
    public override bool ProtectDocumentVesion { get { return (false); } }
    public override string Name { get { return ("\"SequenceTimeFreezeCommand\""); } }
    public override string Description { get { return ("\"SequenceTimeFreezeCommand\""); } }
    public override Type GetPublicType() { return (typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceTimeFreezeCommand)); }

    public SequenceTimeFreezeCommand()
    {
        _isSubcommand = false;
    }


    // -----------------------------------------------------------
    public override bool OnIsInitialized()
    // -----------------------------------------------------------
    {
        // Unlike the base speed command, no command list is required here. Duration, position,
        // track and clip must all be set.
        if ((_duration != null) &&
            (_position != null) &&
            (_trackIndex != null) &&
            (_clipIndex != null))
        {
            return (true);
        }
        return (false);
    }
};


// -------------------------------------
[Serializable]
internal class SequenceDeleteTimeFreezeCommand : SequenceTimeFreezeCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceDeleteTimeFreezeCommand
//-------------------------------------
{
    // Properties as defined in ISequenceDeleteTimeFreezeCommand:
    // inherited
    public override bool ProvidesProgress { get { return (false); } }
    public override bool SubCommand { get { return (_isSubcommand); } }
    public override bool ProtectDocumentVesion { get { return (false); } }
    public override string Name { get { return ("\"SequenceDeleteTimeFreezeCommand\""); } }
    public override string Description { get { return ("\"SequenceDeleteTimeFreezeCommand\""); } }
    public override Type GetPublicType() { return (typeof(Braveren.TaltaNia.Commands.Sequence.ISequenceDeleteTimeFreezeCommand)); }


    public SequenceDeleteTimeFreezeCommand()
    {
        _isSubcommand = false;
    }

    // -----------------------------------------------------------
    public override bool OnIsInitialized()
    // -----------------------------------------------------------
    {
        // Deleting needs only the clip's location: track and clip indexes are required, while
        // position and duration are not.
        if ((_trackIndex != null) &&
            (_clipIndex != null))
        {
            return (true);
        }
        return (false);
    }

    // -----------------------------------------------------------
    public override bool CanDo()
    // -----------------------------------------------------------
    {
        // Defers to the inherited Do with true, replacing the base CanDo that returns true
        // unconditionally.
        return (Do(true));
    }
};
