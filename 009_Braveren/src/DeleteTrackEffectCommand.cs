/*
 * Holds the parameters for deleting one effect, chosen by Position, with an IsMaskBg flag that
 * starts false. Only the position is required for readiness, and the track and clip index
 * inherited from BaseTrackEffectCommand may stay unset.
 */
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System.Security.Permissions;
using System;
using System.Runtime.InteropServices;

[Serializable]
internal partial class DeleteTrackEffectCommand :
    BaseTrackEffectCommand,
    Braveren.TaltaNia.IDeleteTrackEffectCommand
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
        get { return ("\"Delete Effect\""); }
    }

    public override string Description
    {
        get { return ("\"Delete Effect\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IDeleteTrackEffectCommand);
    }
    
    protected int? _position;
    
    /// <summary>
    /// Set to false by the constructor and stays false unless IsMaskBg is assigned; readiness does
    /// not check it.
    /// </summary>
    protected bool _isMaskBg;
    
    public virtual bool IsMaskBg { [param: MarshalAs(UnmanagedType.U1)] set { _isMaskBg = value; } }
    
    public DeleteTrackEffectCommand()
    {
        _isMaskBg = false;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Position 0 is a valid setting; only an unset position keeps the command unready.
        return _position != null;
    }

    public virtual int Position
    {
        set { _position = value; }
    }
}
