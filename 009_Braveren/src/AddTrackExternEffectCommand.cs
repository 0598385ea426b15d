/*
 * Holds the parameters for adding extern effects and is built like AddTrackEffectCommand. Effects
 * go into one ordered list as EffectDescription values or Guids, and track and clip indexes go
 * into two lists. CalculateCRC chains the base CRC with the position, the ripple flag and every
 * effect hash in list order. Unlike that class it has no position-enable, mask or name options,
 * and readiness needs both TrackIndex and the clip index.
 */
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using DebugUtilFx.Core;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.InteropServices;

[Serializable]
internal partial class AddTrackExternEffectCommand:
    BaseTrackEffectCommand,
    Braveren.TaltaNia.IAddTrackExternEffectCommand
{
    [Serializable]
    public struct EffectDescription
    {
        public OperatorId OperatorId;
        public Int32 PresetId;
        
        public EffectDescription(OperatorId operatorId, Int32 presetId)
        {
            OperatorId = operatorId;
            PresetId = presetId;
        }
        
        public override int GetHashCode()
        {
            // The preset hash is the seed and the operator hash is folded in, so PresetId 7 starts
            // the CRC at 7.
            return (int)CRC32.CalcCRC32((Int32)OperatorId.GetHashCode(), (uint)PresetId.GetHashCode());
        }
    }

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
        get { return ("\"Add Extern Effect\""); }
    }

    public override string Description
    {
        get { return ("\"Add Extern Effect\""); }
    }
    
    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IAddTrackExternEffectCommand);
    }

    protected readonly List<uint> _trackIndexList = new List<uint>();

    protected readonly List<uint> _clipIndexList = new List<uint>();

    protected int? _position;

    /// <summary>
    /// Created in the constructor and holds boxed EffectDescription values and Guids in call order.
    /// </summary>
    protected List<object> _effectList;

    protected bool _bRippleSelection;
    
    public virtual bool bRippleSelection { [param: MarshalAs(UnmanagedType.U1)] set { _bRippleSelection = value; } }

    public AddTrackExternEffectCommand()
    {
        _effectList = new List<object>();
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // All four conditions must hold. For example, TrackIndex 1, clip index 0, both lists empty
        // and one effect queued passes, but the same with no effect queued fails.
        return TrackIndex != null
            && _clipIndex != null                        // all commands should have clipindex
            && _clipIndexList.Count == _trackIndexList.Count
            && _effectList.Count > 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool CalculateCRC(ref uint crc)
    {
        base.CalculateCRC(ref crc);
        crc = DebugUtilFx.Core.CRC32.CalcCRC32(_position.GetHashCode(), crc);
        crc = DebugUtilFx.Core.CRC32.CalcCRC32(_bRippleSelection.GetHashCode(), crc);
        // Effects are hashed in the order they were added, so the same effects in another order
        // give a different CRC.
        foreach (object effect in _effectList)
        {
            crc = DebugUtilFx.Core.CRC32.CalcCRC32(effect.GetHashCode(), crc);
        }
        // Keeps this instance reachable until hashing has finished.
        GC.KeepAlive(this);
        return true;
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

    // An effect is kept either as its operator and preset or as the database guid of a copied composition.
    public virtual void AddInsertInfo(OperatorId operatorId, int presetId)
    {
        _effectList.Add(new EffectDescription(operatorId, presetId));
    }

    public virtual void AddInsertInfo(Guid dbEffectCompositionGuid)
    {
        _effectList.Add(dbEffectCompositionGuid);
    }
}
