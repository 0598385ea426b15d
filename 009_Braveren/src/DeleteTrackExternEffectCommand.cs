/*
 * Holds the parameters for deleting an extern effect at a Position. It uses the track and clip
 * index inherited from BaseTrackEffectCommand, plus two lists filled by AddTrackIndex and
 * AddClipIndex. Readiness needs the position, both single indexes, and list counts that match.
 */
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.InteropServices;

[Serializable]
internal partial class DeleteTrackExternEffectCommand:
    BaseTrackEffectCommand,
    Braveren.TaltaNia.IDeleteTrackExternEffectCommand
{
    public override bool ProvidesProgress
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }
    
    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isSub; }
    }
    
    public override bool ProtectDocumentVesion
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return false; }
    }
    
    public override string Name
    {
        get { return ("\"Delete Extern Effect\""); }
    }

    public override string Description
    {
        get { return ("\"Delete Extern Effect\""); }
    }
    
    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IDeleteTrackExternEffectCommand);
    }

    /// <summary>
    /// Grows by one entry per AddTrackIndex call and is compared with _clipIndexList by count only.
    /// </summary>
    protected readonly List<uint> _trackIndexList = new List<uint>();

    protected readonly List<uint> _clipIndexList = new List<uint>();

    protected int? _position;

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // For example, TrackIndex 0, clip index 4, position 1 and no list entries passes. One
        // AddClipIndex call without a matching AddTrackIndex makes the counts 0 and 1, and the
        // check fails.
        return TrackIndex != null
            && _clipIndex != null                        // all commands should have clipindex
            && _clipIndexList.Count == _trackIndexList.Count
            && _position != null;
    }

    public virtual Int32 Position
    {
        set { _position = value; }
    }

    public virtual void AddClipIndex(uint clipIndex)
    {
        _clipIndexList.Add(clipIndex);
    }

    public virtual void AddTrackIndex(uint trackIndex)
    {
        _trackIndexList.Add(trackIndex);
    }
}
