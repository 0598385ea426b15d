/*
 * Command whose Name reads Delete All ClipMask. It has no parameters of its own and reports no
 * progress. OnIsInitialized returns true, so readiness rests on the base check alone, such as the
 * target sequence being set.
 */
using Braveren.TaltaNia.Commands.Sequence;
using System;
using Braveren.TaltaNia;
using System.Security.Permissions;
using System.Runtime.InteropServices;

[Serializable]
internal partial class DeleteAllClipMaskCommand :
    BaseTrackEffectCommand,
    Braveren.TaltaNia.IDeleteAllClipMaskCommand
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
        get { return ("\"Delete All ClipMask\""); }
    }

    public override string Description
    {
        get { return ("\"Delete All ClipMask\""); }
    }

    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IDeleteAllClipMaskCommand);
    }

    
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // TrackIndex and the clip index may stay unset for this command.
        return true;
    }
}
