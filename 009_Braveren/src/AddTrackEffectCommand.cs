/*
 * Holds the parameters for adding one or more effects to a track or to a set of track and clip
 * pairs. The two AddInsertInfo overloads queue effects into one untyped list, either as an
 * EffectDescription value or as a Guid. CalculateCRC hashes that list in order, together with the
 * position and ripple settings. Readiness needs at least one effect plus either a TrackIndex or
 * non-empty index lists of equal length.
 */
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using DebugUtilFx.Core;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.Runtime.InteropServices;

[Serializable]
internal partial class AddTrackEffectCommand :
    BaseTrackEffectCommand, 
    Braveren.TaltaNia.IAddTrackEffectCommand
{
    /// <summary>
    /// Identifies an effect by operator and preset, and is stored boxed in _effectList.
    /// </summary>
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
            // The preset's hash seeds the CRC and the operator's hash is folded into it. An Int32
            // hashes to itself, so PresetId 5 seeds with 5, and two descriptions with equal fields
            // hash alike.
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
        get { return ("\"Add Effect\""); }
    }

    public override string Description
    {
        get { return ("\"Add Effect\""); }
    }
    
    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.IAddTrackEffectCommand);
    }

    protected readonly List<uint> _trackIndexList = new List<uint>();

    protected readonly List<uint> _clipIndexList = new List<uint>();

    protected int? _position;

    protected bool _enablePosition;

    /// <summary>
    /// Created in the constructor and holds EffectDescription values and Guids in the order they
    /// were added.
    /// </summary>
    protected List<object> _effectList;

    protected bool _bRippleSelection;

    protected string _effectName;

    protected bool _toMaskBackground;
    
    public virtual bool bRippleSelection { [param: MarshalAs(UnmanagedType.U1)] set { _bRippleSelection = value; } }
    
    public virtual bool EnablePosition { [param: MarshalAs(UnmanagedType.U1)] set { _enablePosition = value; } }
    
    public virtual bool ToMaskBackground { [param: MarshalAs(UnmanagedType.U1)] set { _toMaskBackground = value; } }
    
    public virtual string EffectName { set { _effectName = value; } }

    public AddTrackEffectCommand()
    {
        _effectList = new List<object>();
        _enablePosition = false;
        _effectName = null;
        _toMaskBackground = false;
    }
    
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // Either the single TrackIndex or the lists are enough. TrackIndex 3 with one effect
        // passes even when the lists are empty, while lists of 2 track indexes and 1 clip index
        // fail unless TrackIndex is set.
        return ((this.TrackIndex != null) || ((_trackIndexList.Count > 0) && (_clipIndexList.Count == _trackIndexList.Count))) && (_effectList.Count > 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool CalculateCRC(ref uint crc)
    {
        base.CalculateCRC(ref crc);
        // A null position and position 0 both hash to 0, and a bool hashes to 1 or 0, so these
        // steps add small fixed values to the chain.
        crc = DebugUtilFx.Core.CRC32.CalcCRC32(_position.GetHashCode(), crc);
        crc = DebugUtilFx.Core.CRC32.CalcCRC32(_bRippleSelection.GetHashCode(), crc);
        foreach (object effect in _effectList)
        {
            // Effects are hashed in insertion order, so the same effects added in another order
            // give a different CRC.
            crc = DebugUtilFx.Core.CRC32.CalcCRC32(effect.GetHashCode(), crc);
        }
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
