/*
 * Holds the parameters for switching every effect of one track on or off, as its Name text says.
 * The caller sets Active and the TrackIndex inherited from BaseTrackEffectCommand. IsInitialized
 * stays false until both are present.
 */
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;
using vfcore;

[Serializable]
internal partial class ActivateAllTrackEffectCommand :
    BaseTrackEffectCommand,
    Braveren.TaltaNia.IActivateAllTrackEffectCommand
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
        get { return ("\"(De)Activate All Effects\""); }
    }

    public override string Description
    {
        get { return ("\"(De)Activate All Effects\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IActivateAllTrackEffectCommand);
    }

    /// <summary>
    /// Stays null until the write-only Active setter runs, which lets OnIsInitialized tell an unset
    /// flag apart from false.
    /// </summary>
    protected bool? _active;

    public virtual bool Active { [param: MarshalAs(UnmanagedType.U1)] set { _active = value; } }
    
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        return _active != null && TrackIndex != null;
    }
}
