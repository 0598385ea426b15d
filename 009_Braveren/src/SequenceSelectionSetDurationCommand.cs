/*
 * Holds one duration to apply to the current selection in a sequence. Instead of a nullable field,
 * it uses MTime.Unassigned as the marker for a duration that is not set. The constructor stores
 * that marker, SetDuration replaces it, and OnIsInitialized checks IsAssigned.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

[Serializable]
internal class SequenceSelectionSetDurationCommand : BaseSequenceCommand, 
  ISequenceSelectionSetDurationCommand
{
  private MTime _duration;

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
  public override bool OnIsInitialized() => this._duration.IsAssigned;

  public override Type GetPublicType() => typeof(ISequenceSelectionSetDurationCommand);

  public SequenceSelectionSetDurationCommand()
  {
    this._duration = MTime.Unassigned;
  }

  /// <summary>
  /// Passing MTime.Unassigned here makes the command uninitialized again; any other value is stored
  /// as given, without range checks.
  /// </summary>
  public virtual void SetDuration(MTime duration) => this._duration = duration;

  public override string Name => "\"Set Selection duration\"";

  public override string Description => "\"Set Selection duration\"";
}
