/*
 * Abstract base for track-effect commands, holding the track index, clip index and sub-command
 * flag that its derived commands share. The indexes are set through explicit
 * ITrackEffectBaseCommand setters. CalculateCRC appends all three to the sequence CRC.
 */
using Braveren.TaltaNia.Commands.Sequence;
using System;
using System.Security.Permissions;
using Braveren.TaltaNia;
using System.Runtime.InteropServices;
using vfcore;

[Serializable]
internal abstract partial class BaseTrackEffectCommand :
    BaseSequenceCommand,
    ITrackEffectBaseCommand
{
    /// <summary>
    /// Null until set through the interface; derived readiness checks test it against null, so
    /// track 0 counts as set.
    /// </summary>
    protected uint? TrackIndex;
    
    protected uint? _clipIndex;
    
    protected bool _isSub;
    
    public override bool SubCommand
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return _isSub; }
        [param: MarshalAs(UnmanagedType.U1)]
        set { _isSub = value; }
    }

    uint ITrackEffectBaseCommand.TrackIndex
    {
        set { TrackIndex = value; }
    }

    uint ITrackEffectBaseCommand.ClipIndex
    {
        set { _clipIndex = value; }
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSource)
    {
        return OnDoEditSequence(iSource);
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool CalculateCRC(ref uint crc)
    {
        base.CalculateCRC(ref crc);
        // A null index and index 0 both hash to 0.
        crc = DebugUtilFx.Core.CRC32.CalcCRC32(TrackIndex.GetHashCode(), crc);
        crc = DebugUtilFx.Core.CRC32.CalcCRC32(_clipIndex.GetHashCode(), crc);
        crc = DebugUtilFx.Core.CRC32.CalcCRC32(_isSub.GetHashCode(), crc);
        GC.KeepAlive(this);
        return false;
    }
}
