/*
 * Holds a routing edit's arguments, set through write-only properties: a track index, a clip index
 * and source categories. The command counts as initialized once both indices are set, and its
 * can-do check answers by calling OnDoEditSequence on the same sequence.
 */
using Braveren.TaltaNia;
using System;
using vfcore;

#pragma warning disable CS1591
[Serializable]
internal partial class CRoutingCommand : BaseSequenceCommand, IRoutingCommand
{

    /// <summary>
    /// Nullable so that an index never set stays distinct from index 0; OnIsInitialized tests both
    /// indices for null.
    /// </summary>
    protected uint? _trackIndex;

    protected uint? _clipIndex;
    protected Braveren.TaltaNia.SourceCategories _sourceCategories;

    public override bool ProvidesProgress => false;

    public override bool SubCommand => false;

    public override bool ProtectDocumentVesion => false;

    public override string Name => "Routing Sequence";

    public override string Description => "Routing Sequence";

    public override Type GetPublicType() => typeof(IRoutingCommand);

    public virtual Braveren.TaltaNia.SourceCategories Categories
    {
        set
        {
            _sourceCategories = value;
        }
    }

    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
        return OnDoEditSequence(iSequence);
    }

    public override bool OnIsInitialized()
    {
        return _clipIndex != null && _trackIndex != null;
    }

    public CRoutingCommand()
    {
    }

    public virtual UInt32 ClipIndex
    {
        set { _clipIndex = value; }
    }

    public virtual UInt32 TrackIndex
    {
        set { _trackIndex = value; }
    }
}
#pragma warning restore CS1591
