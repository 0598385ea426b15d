/*
 * Holds the track, the object index within it, a new duration and a transition type for changing
 * the length of a transition in a sequence. Both index fields are nullable, and the duration uses
 * MTime.Unassigned to mark that it is not set. The type uses its enum default the same way.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class SequenceSetTransitionDurationCommand : 
  BaseSequenceCommand,
  ISequenceSetTransitionDurationCommand
{
  private uint? _trackIndex;
  private uint? _objIndex;
  private MTime _Duration;
  private TransitionType _Type;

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
    // All four values must be supplied. Because the default TransitionType counts as unset,
    // setting Type to that value leaves the command uninitialized.
    return this._Duration.IsAssigned && this._objIndex.HasValue && this._trackIndex.HasValue && this._Type != default(TransitionType);
  }

  public override Type GetPublicType() => typeof(ISequenceSetTransitionDurationCommand);

  public SequenceSetTransitionDurationCommand()
  {
    this._Duration = MTime.Unassigned;
    this._Type = default(TransitionType);
  }

  public virtual uint TrackIndex
  {
    set => this._trackIndex = new uint?(value);
  }

  public virtual uint ObjectIndex
  {
    set => this._objIndex = new uint?(value);
  }

  public virtual MTime Duration
  {
    set => this._Duration = value;
  }

  public virtual TransitionType Type
  {
    set => this._Type = value;
  }

  public override string Name => "\"Set Transition Duration\"";

  public override string Description => "\"Set Transition Duration\"";
}
