using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.TaltaNia.Commands
{
  /// <summary>
  /// Persisted command that deletes selected clips; unlike its siblings, it can be flagged to run
  /// as a sub-command.
  /// </summary>
  [Serializable]
  internal class CSequenceDeleteSelectedCommand : BaseSequenceCommand, ISequenceDeleteSelectedCommand
  {
    #region Construction
    public override bool ProvidesProgress
    {
      get { return false; }
    }

    /// <summary>
    /// Backing field for SubCommand; it is only written through the IsSubcommand setter.
    /// </summary>
    bool _isSubcommand;
    public override bool SubCommand
    {
      get { return _isSubcommand; }
    }

    public override bool ProtectDocumentVesion
    {
      get { return false; }
    }


    public override String Name
    {
      get { return "\"Delete Selected Clips\""; }
    }
    public override String Description
    {
      get { return "\"Delete all selected Clips\""; }
    }

    /// <summary>
    /// The public type of this instance.
    /// </summary>
    public override Type GetPublicType()
    {
      return typeof(ISequenceDeleteSelectedCommand);
    }

    /// <summary>
    /// Default ctor (automatically called by the persistence infrastructure)
    /// </summary>
    public CSequenceDeleteSelectedCommand()
    {
      // Starts as a top-level command until a caller sets IsSubcommand.
      IsSubcommand = false;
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
      return true;
    }

    /// <summary>
    /// This method is called by the command infrastructure to determine if  
    /// the command can run using the iSelectedSequence
    /// </summary>
    public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
    {
      // Always runnable, even when nothing is selected.
      return true;
    }
    #endregion

    /// <summary>
    /// Write-only; read the value back through SubCommand.
    /// </summary>
    public virtual bool IsSubcommand
    {
      set
      {
        _isSubcommand = value;
      }
    }
  }
}
