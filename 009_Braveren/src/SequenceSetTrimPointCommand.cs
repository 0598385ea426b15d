/*
 * Holds the settings for selecting trim points in a sequence: a track, a time position, a trim
 * selection type and a cycle flag, plus two optional flags, bFade and bBoth. The four main
 * settings are nullable, and all of them are required before the command counts as initialized.
 * bFade and bBoth are plain booleans that default to false and play no part in that check.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class SequenceSetTrimPointCommand : 
  BaseSequenceCommand,
  ISequenceSetTrimPointCommand
{
  private uint? _trackIndex;
  /// <summary>
  /// Nullable even though it is a flag, so a caller has to choose true or false explicitly before
  /// the command is ready.
  /// </summary>
  private bool? _cycle;
  private MTime? _trimPosition;
  private TrimSelectType? _trimSelectType;
  private bool _bFade;
  private bool _bBoth;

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
    return this._trimPosition.HasValue && this._cycle.HasValue && this._trackIndex.HasValue && this._trimSelectType.HasValue;
  }

  public override Type GetPublicType() => typeof(ISequenceSetTrimPointCommand);

  public SequenceSetTrimPointCommand()
  {
    this._bFade = false;
    this._bBoth = false;
  }

  public virtual bool Cycle
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._cycle = new bool?(value);
  }

  public virtual uint TrackIndex
  {
    set => this._trackIndex = new uint?(value);
  }

  public virtual bool bFade
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._bFade = value;
  }

  public virtual TrimSelectType SelectType
  {
    set => this._trimSelectType = new TrimSelectType?(value);
  }

  public virtual bool bBoth
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._bBoth = value;
  }

  public override string Name => "\"Select Trim Points in Sequence\"";

  public override string Description => "\"Select Trim Points in Sequence\"";

    public virtual MTime Position
    {
        set { _trimPosition = value; }
    }
}
