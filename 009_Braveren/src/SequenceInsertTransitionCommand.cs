/*
 * Gathers the parameters for inserting a transition into a sequence: a record identifier, a
 * default duration, an optional placement by track and position, and several optional flags. Every
 * setting lives in a nullable field, so the command can tell which values the caller supplied.
 * Initialization requires the identifier and a positive duration. The two placement values must be
 * given together or not at all.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class SequenceInsertTransitionCommand : BaseSequenceCommand, ISequenceInsertTransitionCommand
{
  /// <summary>
  /// Protected rather than private, so derived commands can read which settings were given.
  /// </summary>
  protected Guid? _dbRecordGuid;
  protected MTime? _defaultDuration;
  protected uint? _trackIndex;
  protected MTime? _position;
  protected bool? _switchInOut;
  protected int? _snapFrames;
  protected int? _presetID;
  protected bool? _isDynamic;
  protected bool? _CheckSelection;
  protected bool? _isOverlap;

  [return: MarshalAs(UnmanagedType.U1)]
  public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence) => true;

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
  public override bool OnIsInitialized() => this._dbRecordGuid.HasValue && this._defaultDuration.HasValue && this._defaultDuration.Value > MTime.Zero && this._position.HasValue == this._trackIndex.HasValue;

  public override Type GetPublicType() => typeof(ISequenceInsertTransitionCommand);

  public SequenceInsertTransitionCommand()
  {
  }

  public virtual int SnapFrames
  {
    set => this._snapFrames = new int?(value);
  }

  public virtual bool SwitchInOut
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._switchInOut = new bool?(value);
  }

  public virtual int PresetID
  {
    set => this._presetID = new int?(value);
  }

  public virtual bool IsDynamic
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._isDynamic = new bool?(value);
  }

  public virtual bool CheckSelection
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._CheckSelection = new bool?(value);
  }

  public virtual bool IsOverlap
  {
    [param: MarshalAs(UnmanagedType.U1)] set => this._isOverlap = new bool?(value);
  }

  public override string Name => "\"Insert Transition\"";

  public override string Description => "\"Insert Transition into Sequence\"";

    public virtual Guid DbRecordGuid
    {
        set { _dbRecordGuid = value; }
    }

    public virtual MTime DefaultDuration
    {
        set { _defaultDuration = value; }
    }

    public virtual MTime Position
    {
        set { _position = value; }
    }

    public virtual uint TrackIndex
    {
        set { _trackIndex = value; }
    }
}
