/*
 * Holds the parameters for setting effect properties, with the property list given through
 * FilterProperties. The target is either one track or track and clip pairs collected by
 * AddTrackIndex and AddClipIndex. Readiness needs the single TrackIndex or non-empty index lists
 * of equal length; the property list is carried but not checked.
 */
using Braveren.TaltaNia.Commands.Sequence;
using System.Security.Permissions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using vfcore;

[Serializable]
internal partial class SetTrackEffectCommand :
    BaseTrackEffectCommand,
    Braveren.TaltaNia.ISetTrackEffectCommand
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
        get { return ("\"Set Effect\""); }
    }
    
    public override string Description
    {
        get { return ("\"Set Effect\""); }
    }
    
    public override Type GetPublicType()
    {
        return typeof(Braveren.TaltaNia.ISetTrackEffectCommand);
    }
    
    private readonly List<uint> _trackIndexList = new List<uint>();
    private readonly List<uint> _clipIndexList = new List<uint>();
    /// <summary>
    /// The setter stores the list reference itself, and it may stay null because readiness ignores
    /// it.
    /// </summary>
    private IList<Braveren.TaltaNia.IOperatorProperty> _filterprops;

    public virtual IList<Braveren.TaltaNia.IOperatorProperty> FilterProperties
    {
        set { _filterprops = value; }
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public override bool OnIsInitialized()
    {
        // One track index and one clip index pass without TrackIndex, but two empty lists do not,
        // because the track count must be above zero.
        return (this.TrackIndex != null) || ((_trackIndexList.Count > 0) 
            && (_clipIndexList.Count == _trackIndexList.Count));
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
