/*
 * Defines a parameterless command for clearing the selection in a sequence. It carries no settings
 * and reports itself initialized at all times. OnCanDoEditSequence answers with the inherited
 * IsInitialized value. The remaining members give its name, description and public interface type,
 * and turn off the progress, sub-command and document-version flags.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class SequenceSelectionClearCommand : 
  BaseSequenceCommand,
  ISequenceSelectionClearCommand
{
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
    return true;
  }

  public override Type GetPublicType() => typeof(ISequenceSelectionClearCommand);

  public SequenceSelectionClearCommand()
  {
  }

  public override string Name => "\"Selection clear in Sequence\"";

  public override string Description => "\"Selection clear in Sequence\"";
}
