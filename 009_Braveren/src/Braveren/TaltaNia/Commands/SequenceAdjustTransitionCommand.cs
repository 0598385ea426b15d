using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.Commands
{
  /// <summary>
  /// Persisted command that shifts a transition on a track, addressed by clip index or by a target
  /// position.
  /// </summary>
  [Serializable]
  internal class SequenceAdjustTransitionCommand : BaseSequenceCommand, ISequenceAdjustTransitionCommand
  {
    private MTime? _shift;
    private uint? _clipIndex;
    private uint? _trackIndex;
    private int _adjustType;
    private bool _usePosition;
    private MTime? _targetPosition;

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
      get { return "\"Adjust Transition\""; }
    }
    public override String Description
    {
      get { return "\"Adjust Transition\""; }
    }

    /// <summary>
    /// The public type of this instance.
    /// </summary>
    public override Type GetPublicType()
    {
      return typeof(ISequenceAdjustTransitionCommand);
    }

    /// <summary>
    /// Default ctor (automatically called by the persistence infrastructure)
    /// </summary>
    public SequenceAdjustTransitionCommand()
    {
      // Clip-index addressing is the default; set UsePosition to address by target position.
      _usePosition = false;
      _adjustType = 0;
    }

    #endregion
    #region Property Accessors
    /// <summary>
    /// The track to which this adjust is to apply
    /// </summary>
    public virtual uint TrackIndex
    {
      set { _trackIndex = value; }
    }

    public virtual uint ClipIndex
    {
      set { _clipIndex = value; }
    }

    public virtual int AdjustType
    {
      set { _adjustType = value; }
    }
    public virtual bool UsePosition
    {
      set { _usePosition = value; }
    }
    public virtual MTime TargetPosition
    {
      set { _targetPosition = value; }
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
      // Shift and track are always needed; the third requirement is target position when
      // UsePosition is set, otherwise clip index.
      return _usePosition ? (_shift.HasValue && _trackIndex.HasValue && _targetPosition.HasValue) : (_shift.HasValue && _clipIndex.HasValue && _trackIndex.HasValue);
    }


    /// <summary>
    /// Folds every setting into the checksum in a fixed order; unset nullables count as their
    /// default.
    /// </summary>
    public override bool CalculateCRC(ref uint crc)
    {
      base.CalculateCRC(ref crc);
      
      uint iCRCShift = (uint)_shift.GetValueOrDefault().GetHashCode();
      crc = KVL_CRCUtils.GetCRCValue(iCRCShift, crc);
      
      uint iClipIndex = (uint)_clipIndex.GetValueOrDefault().GetHashCode();
      crc = KVL_CRCUtils.GetCRCValue(iClipIndex, crc);
      
      uint iCRCTrackIndex = (uint)_trackIndex.GetValueOrDefault().GetHashCode();

      uint iCRCAdjustType = (uint)_adjustType.GetHashCode();
      uint iCRCUsePosition = (uint)_usePosition.GetHashCode();
      
      // Track index is folded after clip index; keep this order to keep checksums stable.
      crc = KVL_CRCUtils.GetCRCValue(iCRCTrackIndex, crc);
      crc = KVL_CRCUtils.GetCRCValue(iCRCAdjustType, crc);
      crc = KVL_CRCUtils.GetCRCValue(iCRCUsePosition, crc);
      
      uint iCRCTargetTime = (uint)_targetPosition.GetValueOrDefault().GetHashCode();
      crc = KVL_CRCUtils.GetCRCValue(iCRCTargetTime, crc);

      GC.KeepAlive(this);
      return true;
    }
    #endregion

      public virtual MTime Shift
      {
          set { _shift = value; }
      }
  }
}
