/*
 * Holds the parameters for moving an effect within a track from Position to TargetPosition. Both
 * positions and TrackIndex are kept as nullable fields and must all be set before the command is
 * ready. The clip index is not checked.
 */
using System;
using Braveren.TaltaNia.Commands.Sequence;
using System.Security.Permissions;
using System.Runtime.InteropServices;

[Serializable]
internal partial class MoveTrackEffectCommand :
    BaseTrackEffectCommand,
    Braveren.TaltaNia.IMoveTrackEffectCommand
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
        get { return ("\"Move Effect\""); }
    }

    public override string Description
    {
        get { return ("\"Move Effect\""); }
    }
    
    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IMoveTrackEffectCommand);
    }

    protected int? _position;
    /// <summary>
    /// Kept separate from _position, so the source and destination can be set in either order.
    /// </summary>
    protected int? _targetPosition;

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Equal source and target positions, such as 2 and 2, still pass this check.
        return _targetPosition != null && _position != null && TrackIndex != null;
    }

    public virtual Int32 Position
    {
        set { _position = value; }
    }

    public virtual Int32 TargetPosition
    {
        set { _targetPosition = value; }
    }
}
