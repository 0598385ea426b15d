using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.TaltaNia.Commands
{
  /// <summary>
  /// Persisted command that disbands selected clips; it carries no settings.
  /// </summary>
  [Serializable]
  internal class CSequenceDisbandSelectedCommand : BaseSequenceCommand, ISequenceDisbandSelectedCommand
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
      get { return "\"Disband Selected Clips\""; }
    }
    public override String Description
    {
      get { return "\"Disband Selected Clips\""; }
    }

    /// <summary>
    /// The public type of this instance.
    /// </summary>
    public override Type GetPublicType()
    {
      return typeof(ISequenceDisbandSelectedCommand);
    }

    /// <summary>
    /// Default ctor (automatically called by the persistence infrastructure)
    /// </summary>
    public CSequenceDisbandSelectedCommand()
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
      // No settings, so always ready.
      return true;
    }

    /// <summary>
    /// This method is called by the command infrastructure to determine if  
    /// the command can run using the iSelectedSequence
    /// </summary>
    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
      // Always runnable, without checking initialization or whether anything is selected.
      return true;
    }
    #endregion

  }
}
