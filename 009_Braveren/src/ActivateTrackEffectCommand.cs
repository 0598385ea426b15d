/*
 * Holds the parameters for switching a single effect of a track on or off. The effect is picked by
 * Position within the track given by TrackIndex, and Active gives the new state. All three are
 * kept as nullable fields, so OnIsInitialized can require each one to have been set, in any order,
 * before the command is ready.
 */
using Braveren.TaltaNia.Commands.Sequence;
using System.Security.Permissions;
using System;
using System.Runtime.InteropServices;
using vfcore;

[Serializable]
internal partial class ActivateTrackEffectCommand:
    BaseTrackEffectCommand,
    Braveren.TaltaNia.IActivateTrackEffectCommand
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
        get { return ("\"(De)Activate Effect\""); }
    }

    public override string Description
    {
        get { return ("\"(De)Activate Effect\""); }
    }
    
    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IActivateTrackEffectCommand);
    }
    
    /// <summary>
    /// Set only through the write-only Position property and null until then, so a position of 0
    /// still counts as set.
    /// </summary>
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
        return _active != null && _position != null && TrackIndex != null;
    }

    public virtual int Position
    {
        set { _position = value; }
    }
}
