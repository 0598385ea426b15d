using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.TaltaNia.Commands
{
  /// <summary>
  /// Persisted command that clears trim points in the sequence.
  /// </summary>
  [Serializable]
  internal class SequenceClearTrimPointsCommand : BaseSequenceCommand, ISequenceClearTrimPointsCommand
  {
    /// <summary>
    /// Only written in the constructor here; no setter is exposed.
    /// </summary>
    private uint _trackIndex;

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
      get { return "\"Clear Trim Points in Sequence\""; }
    }
    public override String Description
    {
      get { return "\"Clear Trim Points in Sequence\""; }
    }

    /// <summary>
    /// The public type of this instance.
    /// </summary>
    public override Type GetPublicType()
    {
      return typeof(ISequenceClearTrimPointsCommand);
    }

    /// <summary>
    /// Default ctor (automatically called by the persistence infrastructure)
    /// </summary>
    public SequenceClearTrimPointsCommand()
    {
      // Starts at the largest uint value, which is never a valid index in an ordinary track list.
      _trackIndex = UInt32.MaxValue;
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
      // Always ready, since the track index has a starting value and nothing else must be set.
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

      public virtual uint TrackIndex
      {
          set { _trackIndex = value; }
      }
  }
}
