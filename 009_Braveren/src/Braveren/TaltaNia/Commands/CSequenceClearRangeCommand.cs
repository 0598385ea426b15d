using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.TaltaNia.Commands
{
  /// <summary>
  /// Persisted command that clears a range in the sequence; it carries no settings of its own.
  /// </summary>
  [Serializable]
  internal class CSequenceClearRangeCommand : BaseSequenceCommand, ISequenceClearRangeCommand
  {
    #region Construction
    public override bool ProvidesProgress
    {
      get { return false; }
    }
    public override bool SubCommand
    {
      get { return false; }
    }

    public override bool ProtectDocumentVesion
    {
      get { return false; }
    }


    public override String Name
    {
      get { return "\"Clear Range\""; }
    }
    public override String Description
    {
      get { return "\"Clear Range\""; }
    }

    /// <summary>
    /// The public type of this instance.
    /// </summary>
    public override Type GetPublicType()
    {
      return typeof(ISequenceClearRangeCommand);
    }

    /// <summary>
    /// Default ctor (automatically called by the persistence infrastructure)
    /// </summary>
    public CSequenceClearRangeCommand()
    {
    }

    #endregion
    #region Methods
    /// <summary>
    /// Called by the command infrastructure to determine if the command has sufficient
    /// properties set to be run.
    /// <para>You should override this method and return False if not all of the Command's
    /// necessary properties are set before they are first used.</para>
    /// <see cref="Braveren.PinnacleServices.Commands.BaseCommand.IsSet"/>
    /// </summary>
    /// <returns>True if all necessary Properties are set, False if not.</returns>
    public override bool OnIsInitialized()
    {
      // Nothing to set, so it is always ready.
      return true;
    }

    /// <summary>
    /// This method is called by the command infrastructure to determine if  
    /// the command can run using the iSelectedSequence
    /// </summary>
    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
      // Reports readiness through IsInitialized rather than inspecting the sequence, so any
      // sequence passes once initialized.
      return IsInitialized;
    }
    #endregion

  }
}
