/*
 * Holds a media identifier and an optional start and end time for selecting media in a sequence.
 * The three values sit in nullable fields, so a value that was never set stays distinguishable
 * from a set one. OnIsInitialized returns true without looking at them, so the command counts as
 * ready before any setter is called.
 */
using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
internal class CSequenceSelectMediaCommand : 
  BaseSequenceCommand,
  ISequenceSelectMediaCommand
{
  /// <summary>
  /// Null until MediaGuid is assigned; the write-only setters give no way to clear a value again.
  /// </summary>
  private Guid? _mediaGuid;
  private MTime? _tStart;
  private MTime? _tEnd;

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
  public override bool OnIsInitialized() => true;

  public override Type GetPublicType() => typeof(ISequenceSelectMediaCommand);

  public CSequenceSelectMediaCommand()
  {
  }

  public override string Name => "\"Select Media in Sequence\"";

  public override string Description => "\"Select Media in Sequence\"";

    public virtual Guid MediaGuid
    {
        set { _mediaGuid = value; }
    }

    public virtual MTime MediaStart
    {
        set { _tStart = value; }
    }

    public virtual MTime MediaEnd
    {
        set { _tEnd = value; }
    }
}
