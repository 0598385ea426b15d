/*
 * Holds the parameters for switching an extern effect on or off. Position and Active work as in
 * ActivateTrackEffectCommand, and two lists of track and clip indexes are filled by AddTrackIndex
 * and AddClipIndex. Readiness compares only the two counts, so adding a track index without a
 * matching clip index keeps the command unready.
 */
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.InteropServices;

[Serializable]
internal partial class ActivateTrackExternEffectCommand :
    BaseTrackEffectCommand,
    Braveren.TaltaNia.IActivateTrackExternEffectCommand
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
        get { return ("\"(De)Activate ExternEffect\""); }
    }

    public override string Description
    {
        get { return ("\"(De)Activate ExternEffect\""); }
    }
    
    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IActivateTrackExternEffectCommand);
    }

    /// <summary>
    /// Readonly, so the list reference is fixed for the instance, and AddTrackIndex appends to it
    /// in call order.
    /// </summary>
    protected readonly List<uint> _trackIndexList = new List<uint>();

    protected readonly List<uint> _clipIndexList = new List<uint>();

    protected int? _position;

    protected bool? _active;

    public virtual bool Active
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set { _active = value;}
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Two empty lists count as matching, so a command with no extra track and clip entries is
        // ready once Active, Position and TrackIndex are set.
        return _active != null && _position != null       // active && position for the command
            && TrackIndex != null
            && _clipIndexList.Count == _trackIndexList.Count;
    }

    public virtual int Position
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
