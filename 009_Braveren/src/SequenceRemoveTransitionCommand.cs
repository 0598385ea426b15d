/*
 * Sequence command for removing a transition, with no parameters of its own. Both
 * OnCanDoEditSequence and OnIsInitialized always return true, so whether it can run and whether it
 * is initialized depend only on BaseSequenceCommand.
 */
using System;

using Braveren.AppFramework;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;

[Serializable]
class SequenceRemoveTransitionCommand : BaseSequenceCommand, ISequenceRemoveTransitionCommand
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
      return "\"Remove Transtion\"";
    }
  }

  public override string Description
  {
    get
    {
      return "\"Remove Transtion\"";
    }
  }

  public override Type GetPublicType()
  {
    return typeof(ISequenceRemoveTransitionCommand);
  }
  #endregion

  #region Overloads
  public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
  {
    return true;
  }

  public override bool OnIsInitialized()
  {
    return true;
  }
  #endregion
}
