/*
 * Holds the settings for shifting a range in a sequence by a time offset, optionally as a copy.
 * Callers set TimeShift and, if wanted, Copy through write-only properties. The command counts as
 * initialized once TimeShift has been given, while Copy stays false unless set.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class CSequenceMoveRangeCommand : BaseSequenceCommand, ISequenceMoveRangeCommand
{
  /// <summary>
  /// Nullable so that a shift that was never set differs from a zero shift; OnIsInitialized tests
  /// HasValue.
  /// </summary>
  private MTime? _timeShift;
  private bool _copy;

  public override bool ProvidesProgress
  {
    [return: MarshalAs(UnmanagedType.U1)] get => false;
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
  public override bool OnIsInitialized() => this._timeShift.HasValue;

  public override Type GetPublicType() => typeof(ISequenceMoveRangeCommand);

  public CSequenceMoveRangeCommand() => this._copy = false;

  public virtual bool Copy
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._copy = value;
  }

  public override string Name => "\"Move Range\"";

  public override string Description => "\"Move Range\"";

    public virtual MTime TimeShift
    {
        set { _timeShift = value; }
    }
}
