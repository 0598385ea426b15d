/*
 * Sequence command that gathers transition settings: track and object indices, type, default
 * duration, preset id and three Guids (engine, effect and UI). Each value comes from a write-only
 * setter into a field that starts unset. OnIsInitialized needs the three Guids, both indices and
 * an assigned type. Duration and preset are not part of that check, so a command can be
 * initialized without them.
 */
using System;

using Braveren.AppFramework;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia;

[Serializable]
class SequenceSetTransitionCommand : BaseSequenceCommand, ISequenceSetTransitionCommand
{
  #region IEditCommand
  public override bool ProvidesProgress
  {
    get
    {
      return false;
    }
  }

  public override bool SubCommand
  {
    get
    {
      return false;
    }
  }

  public override bool ProtectDocumentVesion
  {
    get
    {
      return false;
    }
  }

  public override string Name
  {
    get
    {
      return "\"Set Transition Duration\"";
    }
  }

  public override string Description
  {
    get
    {
      return "\"Set Transition Duration\"";
    }
  }

  public override Type GetPublicType()
  {
    return typeof(ISequenceSetTransitionCommand);
  }
  #endregion

  #region ISequenceSetTransitionCommand

  /// <summary>
  /// Nullable fields record whether each setter ran; an index of 0 still counts as set.
  /// </summary>
  private uint? _trackIndex;
  private uint? _objIndex;
  /// <summary>
  /// Starts as MTime.Unassigned and is not checked by OnIsInitialized.
  /// </summary>
  private MTime _DefaultDuration;
  private Braveren.TaltaNia.Commands.Sequence.TransitionType _Type;
  private Guid? _engGuid;
  private Guid? _fxGuid;
  private Guid? _uiGuid;
  /// <summary>
  /// Optional as far as initialization goes; it stays null until PresetID is set.
  /// </summary>
  private int? _presetID;

  public SequenceSetTransitionCommand()
  {
    MTime mTime = MTime.Unassigned;
    _DefaultDuration = mTime;
    _Type = Braveren.TaltaNia.Commands.Sequence.TransitionType.Unassigned;
  }
  #endregion

  #region targetCmds
  public virtual uint TrackIndex
  {
    set
    {
      uint? nullable = value;
      _trackIndex = nullable;
    }
  }

  public virtual uint ObjectIndex
  {
    set
    {
      uint? nullable = value;
      _objIndex = nullable;
    }
  }

  public virtual MTime DefaultDuration
  {
    set
    {
      _DefaultDuration = value;
    }
  }

  public virtual Braveren.TaltaNia.Commands.Sequence.TransitionType Type
  {
    set
    {
      _Type = value;
    }
  }

  public virtual int PresetID
  {
    set
    {
      int? nullable = value;
      _presetID = nullable;
    }
  }
  #endregion

  #region Overloads
  public override bool OnIsInitialized()
  {
    int i;
    // Example: every setter except PresetID and DefaultDuration called, with a real type, gives
    // true; leaving out any one Guid gives false.
    if (_engGuid.HasValue && _fxGuid.HasValue && _uiGuid.HasValue && _objIndex.HasValue && _trackIndex.HasValue && _Type != Braveren.TaltaNia.Commands.Sequence.TransitionType.Unassigned)
      i = 1;
    else
      i = 0;
    return (uint)i > 0u;
  }
  #endregion

    /// <summary>
    /// Each Guid setter wraps the value into the nullable field, so any Guid that is assigned makes
    /// that field count as set.
    /// </summary>
    public virtual Guid EngGuid
    {
        set { _engGuid = value; }
    }

    public virtual Guid FxGuid
    {
        set { _fxGuid = value; }
    }

    public virtual Guid UiGuid
    {
        set { _uiGuid = value; }
    }
}
