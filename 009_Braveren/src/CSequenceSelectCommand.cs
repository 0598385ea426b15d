/*
 * Collects one or more selection areas for selecting clips in a sequence, each area being a track
 * span plus a time span with a selection type. Every SetRegion call appends a new area to a list
 * kept in the command. Nothing here removes or merges entries, so duplicate areas stay in the
 * list. The command reports itself initialized at all times, even when no region has been added.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class CSequenceSelectCommand : 
  BaseSequenceCommand,
  ISequenceSelectCommand
{
  private object _userData;
  private bool _bSelectAfter;
  /// <summary>
  /// Created empty in the constructor so SetRegion can append without a null check.
  /// </summary>
  private List<CSequenceSelectCommand.MarkRegion> _regions;

  public override bool ProvidesProgress
  {
    [return: MarshalAs(UnmanagedType.U1)] get => false;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
  {
    return this.IsInitialized;
  }

  public override bool SubCommand
  {
    [return: MarshalAs(UnmanagedType.U1)] get => false;
  }

  public override bool ProtectDocumentVesion
  {
    [return: MarshalAs(UnmanagedType.U1)] get => false;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool OnIsInitialized()
  {
    // Always true: a command whose region list is still empty counts as initialized.
    return true;
  }

  public override Type GetPublicType() => typeof(ISequenceSelectCommand);

  public CSequenceSelectCommand() => this._regions = new List<CSequenceSelectCommand.MarkRegion>();

  public override object UserData
  {
    get => this._userData;
    set => this._userData = value;
  }

  public virtual bool bSelectAfter
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._bSelectAfter = value;
  }

  public override string Name => "\"Select Clips in Sequence\"";

  public override string Description => "\"Select Clips in Sequence\"";

  /// <summary>
  /// Adds one selection area; each call adds another.
  /// </summary>
  public virtual void SetRegion(uint startTrack, uint endTrack, MTime start, MTime end, SelectionType selectionType, [MarshalAs(UnmanagedType.U1)] bool includeStartEnd)
  {
    CSequenceSelectCommand.MarkRegion region = new CSequenceSelectCommand.MarkRegion();
    region.trackStart = startTrack;
    region.trackEnd = endTrack;
    region.start = start;
    region.end = end;
    region.selectionType = selectionType;
    region.includeStartEnd = includeStartEnd;
    this._regions.Add(region);
  }

  /// <summary>
  /// Also marked Serializable, because its instances live in the _regions list of this serializable
  /// command.
  /// </summary>
  [Serializable]
  private class MarkRegion
  {
    public uint trackStart;
    public uint trackEnd;
    public MTime start;
    public MTime end;
    public SelectionType selectionType;
    public bool includeStartEnd;
  }
}
