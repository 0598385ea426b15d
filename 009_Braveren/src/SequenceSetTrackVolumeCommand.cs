/*
 * Holds a track index and a volume level for setting one track's volume in a sequence. Both values
 * are nullable, and both must be set before the command reports itself initialized.
 * OnCanDoEditSequence answers with the inherited IsInitialized value.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class SequenceSetTrackVolumeCommand : 
  BaseSequenceCommand,
  ISequenceSetTrackVolumeCommand
{
  private uint? _trackIndex;
  private double? _volume;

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
    return this._volume.HasValue && this._trackIndex.HasValue;
  }

  public override Type GetPublicType() => typeof(ISequenceSetTrackVolumeCommand);

  public SequenceSetTrackVolumeCommand()
  {
  }

  public virtual double Volume
  {
    // Stored as given; no range is enforced here, so negative or very large levels are accepted.
    set => this._volume = new double?(value);
  }

  public override string Name => "\"Set the volume of a track\"";

  public override string Description => "\"Set the volume of a track\"";

    public virtual uint TrackIndex
    {
        set { _trackIndex = value; }
    }
}
