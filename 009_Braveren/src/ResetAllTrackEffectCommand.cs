/*
 * Holds the parameters for resetting every effect of a track to its default, as its Name text
 * says. The track index inherited from BaseTrackEffectCommand is the only value it needs.
 * Readiness fails until that index is set through ITrackEffectBaseCommand, and the check ignores
 * the clip index.
 */
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Security.Permissions;
using System.Runtime.InteropServices;

[Serializable]
internal partial class ResetAllTrackEffectCommand :
    BaseTrackEffectCommand, 
    Braveren.TaltaNia.IResetAllTrackEffectCommand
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
        get { return ("\"Reset all effects to default\""); }
    }

    public override string Description
    {
        get { return ("\"Reset all effects to default\""); }
    }
    
    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IResetAllTrackEffectCommand);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Track 0 is accepted; only a missing index fails.
        return TrackIndex != null;
    }
}
