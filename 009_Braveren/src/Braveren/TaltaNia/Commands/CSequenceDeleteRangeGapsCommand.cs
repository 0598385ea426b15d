using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.TaltaNia.Commands
{
  /// <summary>
  /// Persisted command that deletes gaps inside a range of the sequence.
  /// </summary>
  [Serializable]
  internal class CSequenceDeleteRangeGapsCommand : BaseSequenceCommand, ISequenceDeleteRangeGapsCommand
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
      get { return "\"Delete Gaps in Range\""; }
    }
    public override String Description
    {
      get { return "\"Delete Gaps in Range\""; }
    }

    /// <summary>
    /// The public type of this instance.
    /// </summary>
    public override Type GetPublicType()
    {
      return typeof(ISequenceDeleteRangeGapsCommand);
    }

    /// <summary>
    /// Default ctor (automatically called by the persistence infrastructure)
    /// </summary>
    public CSequenceDeleteRangeGapsCommand()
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
      // Defers to IsInitialized and does not look at the sequence.
      return IsInitialized;
    }
    #endregion

  }
}
