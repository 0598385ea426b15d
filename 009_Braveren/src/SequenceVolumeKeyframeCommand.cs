/*
 * Holds the parameters for changing a clip's volume through keyframes: track and object indexes,
 * an action, a position, a volume, a time shift and a snap flag. The indexes, action and volume
 * are nullable. Position and Shift use MTime.Unassigned to mark that they are not set, and
 * SnapVolume starts as true. Unlike the other commands here, this one does not override
 * OnIsInitialized, and its OnCanDoEditSequence returns the result of OnDoEditSequence for the same
 * sequence handle.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class SequenceVolumeKeyframeCommand : 
  BaseSequenceCommand,
  ISequenceVolumeKeyframeCommand
{
  private uint? _trackIndex;
  private uint? _objIndex;
  private SequenceVolumeKeyframeAction? _Action;
  private MTime _Position;
  private double? _Volume;
  private MTime _Shift;
  private bool _SnapVolume;

  public override bool ProvidesProgress
  {
    [return: MarshalAs(UnmanagedType.U1)] get => false;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
  {
    return this.OnDoEditSequence(iSequence);
  }

  public override bool SubCommand
  {
    [return: MarshalAs(UnmanagedType.U1)] get => false;
  }

  public override bool ProtectDocumentVesion
  {
    [return: MarshalAs(UnmanagedType.U1)] get => false;
  }

  public override Type GetPublicType() => typeof(ISequenceVolumeKeyframeCommand);

  public SequenceVolumeKeyframeCommand()
  {
    this._Position = MTime.Unassigned;
    this._Shift = MTime.Unassigned;
    // On by default, so a caller must set SnapVolume to false to turn snapping off.
    this._SnapVolume = true;
  }

  public virtual SequenceVolumeKeyframeAction Action
  {
    set => this._Action = new SequenceVolumeKeyframeAction?(value);
  }

  public virtual MTime Position
  {
    set => this._Position = value;
  }

  public virtual double Volume
  {
    set => this._Volume = new double?(value);
  }

  public virtual MTime Shift
  {
    set => this._Shift = value;
  }

  public virtual bool SnapVolume
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._SnapVolume = value;
  }

  public override string Name => "\"Modify the volume of a clip\"";

  public override string Description => "\"Modify the volume of a clip\"";

    public virtual uint TrackIndex
    {
        set { _trackIndex = value; }
    }

    public virtual uint ObjectIndex
    {
        set { _objIndex = value; }
    }
}
