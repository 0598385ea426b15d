/*
 * Holds a start and end time for setting a range in a sequence, plus a frame count for snapping.
 * It is initialized only once both Start and End are given. SnapFrames is optional and starts at
 * zero.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class CSequenceSetRangeCommand : BaseSequenceCommand, ISequenceSetRangeCommand
{
  private MTime? _start;
  private MTime? _end;
  private int _snapFrames;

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
    // Returns true, which makes this the only command here marked as a sub-command.
    [return: MarshalAs(UnmanagedType.U1)] get => true;
  }

  public override bool ProtectDocumentVesion
  {
    [return: MarshalAs(UnmanagedType.U1)] get => false;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool OnIsInitialized()
  {
    // Only the presence of each value is checked, so a Start later than End still passes.
    return this._start.HasValue && this._end.HasValue;
  }

  public override Type GetPublicType() => typeof(ISequenceSetRangeCommand);

  public CSequenceSetRangeCommand() => this._snapFrames = 0;

  public virtual int SnapFrames
  {
    set => this._snapFrames = value;
  }

  public override string Name => "\"Set Range\"";

  public override string Description => "\"Set Range\"";

    public virtual MTime End
    {
        set { _end = value; }
    }

    public virtual MTime Start
    {
        set { _start = value; }
    }
}
