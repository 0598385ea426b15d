/*
 * Carries the parameters for moving selected clips in time and across tracks, optionally copying
 * them. It also holds mouse-drag details such as the clip, track and vertical positions at press
 * and release. The command is initialized only after TimeShift and TrackShift are both set.
 * CalculateCRC chains a subset of the settings onto the base checksum: time shift, track shift,
 * copy flag and snap frames. Because of this, the edit tool, the simulate flag and the mouse
 * fields leave the checksum unchanged.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class SequenceMoveSelectedCommand : 
  BaseSequenceCommand,
  ISequenceMoveSelectedCommand
{
  private MTime? _mouseDownTime;
  private MTime? _timeShift;
  private int? _trackShift;
  private bool _copy;
  private TimelineEditTools _editTool;
  private bool _isSimulate;
  private int _snapFrames;
  private int _mouseDownClipMaskIndex;
  private uint _mouseDownTrackIndex;
  private double _mouseDownYPos;
  private double _mouseToYPos;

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
  public override bool OnIsInitialized()
  {
    return this._timeShift.HasValue && this._trackShift.HasValue;
  }

  public override Type GetPublicType() => typeof(ISequenceMoveSelectedCommand);

  public SequenceMoveSelectedCommand()
  {
    this._copy = false;
    this._editTool = default(TimelineEditTools);
    this._snapFrames = 0;
    this._isSimulate = false;
    // These two start at -1 and uint.MaxValue rather than zero, so an untouched default cannot be
    // mistaken for clip or track index 0.
    this._mouseDownClipMaskIndex = -1;
    this._mouseDownTrackIndex = uint.MaxValue;
    this._mouseDownYPos = 0.0;
    this._mouseToYPos = 0.0;
  }

  public virtual int MouseDownClipMaskIndex
  {
    set => this._mouseDownClipMaskIndex = value;
  }

  public virtual double MouseDownYPos
  {
    set => this._mouseDownYPos = value;
  }

  public virtual double MouseToYPos
  {
    set => this._mouseToYPos = value;
  }

  public virtual uint MouseDownTrackIndex
  {
    set => this._mouseDownTrackIndex = value;
  }

  public virtual int TrackShift
  {
    set => this._trackShift = new int?(value);
  }

  public virtual bool Copy
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._copy = value;
  }

  public virtual int SnapFrames
  {
    set => this._snapFrames = value;
  }

  public virtual TimelineEditTools EditTool
  {
    set => this._editTool = value;
  }

  public virtual bool IsSimulate
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._isSimulate = value;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public override bool CalculateCRC(ref uint crc)
  {
    // The base's return value is ignored; crc comes back from the base call, and each following
    // call is fed the value from the one before.
    base.CalculateCRC(ref crc);
    // Unset shifts are hashed as default values; for TrackShift, this means a missing shift and a
    // shift of 0 produce the same checksum.
    MTime timeShift = this._timeShift.GetValueOrDefault();
    crc = DebugUtilFx.Core.CRC32.CalcCRC32((int) timeShift.GetHashCode(), crc);
    crc = DebugUtilFx.Core.CRC32.CalcCRC32((int) this._trackShift.GetValueOrDefault().GetHashCode(), crc);
    crc = DebugUtilFx.Core.CRC32.CalcCRC32((int) this._copy.GetHashCode(), crc);
    crc = DebugUtilFx.Core.CRC32.CalcCRC32((int) this._snapFrames.GetHashCode(), crc);
    return true;
  }

  public override string Name => "\"Move Selected Clips\"";

  public override string Description => "\"Move Selection\"";

    public virtual MTime MouseDownTime
    {
        set { _mouseDownTime = value; }
    }

    public virtual MTime TimeShift
    {
        set { _timeShift = value; }
    }
}
