/*
 * Sequence command that gathers a track index, a clip index, a transition type and an overlap flag
 * through write-only setters. The nullable fields record whether each setter was called.
 * OnIsInitialized needs both indices and a type other than Unassigned. The overlap flag starts
 * false in the constructor, so it never blocks initialization.
 */
using System;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class SequenceRippleTransitionCommand : BaseSequenceCommand, ISequenceRippleTransitionCommand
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
      return "\"Ripple Transtion\"";
    }
  }

  public override string Description
  {
    get
    {
      return "\"Ripple Transtion\"";
    }
  }

  public override Type GetPublicType()
  {
    return typeof(ISequenceRippleTransitionCommand);
  }
  #endregion

  #region ISequenceRippleTransitionCommand

  /// <summary>
  /// Nullable so that an index of 0 can be told apart from "never set": setting TrackIndex = 0
  /// still gives HasValue true.
  /// </summary>
  private uint? _trackIndex;
  private uint? _clipIndex;
  private Braveren.TaltaNia.Commands.Sequence.TransitionType _Type;
  private bool? _isOverlap;

  public SequenceRippleTransitionCommand()
  {
    // Unassigned marks the type as not yet chosen; OnIsInitialized stays false until Type is set
    // to something else.
    _Type = Braveren.TaltaNia.Commands.Sequence.TransitionType.Unassigned;
    // The overlap flag is given a value here, so it counts as set even when IsOverlap is never
    // called.
    bool? nullable = false;
    _isOverlap = nullable;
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

  public virtual uint ClipIndex
  {
    set
    {
      uint? nullable = value;
      _clipIndex = nullable;
    }
  }

  public virtual Braveren.TaltaNia.Commands.Sequence.TransitionType Type
  {
    set
    {
      _Type = value;
    }
  }

  public virtual bool IsOverlap
  {
    set
    {
      bool? nullable = value;
      _isOverlap = nullable;
    }
  }
  #endregion

  #region Overloads
  public override bool OnIsInitialized()
  {
    int i;
    // Example: TrackIndex 0, ClipIndex 3, Type set gives true; the same without ClipIndex gives
    // false.
    if (_clipIndex.HasValue && _trackIndex.HasValue && _Type != Braveren.TaltaNia.Commands.Sequence.TransitionType.Unassigned)
      i = 1;
    else
      i = 0;
    return (uint)i > 0u;
  }
  #endregion
}
