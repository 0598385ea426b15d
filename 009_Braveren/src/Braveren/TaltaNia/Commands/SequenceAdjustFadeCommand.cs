using System;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;

namespace Braveren.TaltaNia.Commands
{
  /// <summary>
  /// Persisted command that adjusts a fade on a track, addressed either by timeline position or by
  /// clip index.
  /// </summary>
  [Serializable]
  internal class SequenceAdjustFadeCommand : BaseSequenceCommand, ISequenceAdjustFadeCommand
  {
    private MTime? _shift;
    private MTime? _position;
    private uint? _trackIndex;
    private int _snapFrames;
    private uint? _clipIndex;
    private bool _usePosition;
    private bool _Opposite;
    private bool _transIn;
    private bool _isOverlap;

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
      get { return "\"Adjust Fade Sequence\""; }
    }
    public override String Description
    {
      get { return "\"Adjust Fade Sequence\""; }
    }

    /// <summary>
    /// The public type of this instance.
    /// </summary>
    public override Type GetPublicType()
    {
      return typeof(ISequenceAdjustFadeCommand);
    }

    /// <summary>
    /// Default ctor (automatically called by the persistence infrastructure)
    /// </summary>
    public SequenceAdjustFadeCommand()
    {
      _snapFrames = 0;
      // Position addressing is the default, so a clip index alone is not enough until UsePosition
      // is cleared.
      _usePosition = true;
      _Opposite = false;
      _transIn = false;
      _isOverlap = false;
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

    public virtual int SnapFrames
    {
      set { _snapFrames = value; }
    }
    /// <summary>
    /// The clip to which this Adjust applies
    /// </summary>
    public virtual uint ClipIndex
    {
      set { _clipIndex = value; }
    }

    public virtual bool UsePosition
    {
      set { _usePosition = value; }
    }
    public virtual bool Opposite
    {
      set { _Opposite = value; }
    }
    public virtual bool TransIn
    {
      set { _transIn = value; }
    }
    public virtual bool IsOverlap
    {
      set { _isOverlap = value; }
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
      // Shift and track are always needed; the third requirement is position or clip index
      // depending on UsePosition.
      return _usePosition ? (_shift.HasValue && _position.HasValue && _trackIndex.HasValue) : (_shift.HasValue && _trackIndex.HasValue && _clipIndex.HasValue);
    }






    /// <summary>
    /// The checksum covers both addressing modes whatever UsePosition says; unset values count as
    /// their default.
    /// </summary>
    public override bool CalculateCRC(ref uint crc)
    {
      base.CalculateCRC(ref crc);
      
      uint iCRCShift = (uint)_shift.GetValueOrDefault().GetHashCode();
      crc = KVL_CRCUtils.GetCRCValue(iCRCShift, crc);
      
      uint iCRCPosition = (uint)_position.GetValueOrDefault().GetHashCode();
      crc = KVL_CRCUtils.GetCRCValue(iCRCPosition, crc);
      
      uint iTrackIndex = (uint)_trackIndex.GetValueOrDefault().GetHashCode();
      uint iSnapFrames = (uint)_snapFrames.GetHashCode();
      
      uint iCRCUsePosition = (uint)_usePosition.GetHashCode();
      uint iCRCOpposite = (uint)_Opposite.GetHashCode();
      uint iCRCTransIn = (uint)_transIn.GetHashCode();
      uint iCRCIsOverlap = (uint)_isOverlap.GetHashCode();

      // Fold order fixes the checksum value; reordering changes it for identical settings.
      crc = KVL_CRCUtils.GetCRCValue(iTrackIndex, crc);
      crc = KVL_CRCUtils.GetCRCValue(iSnapFrames, crc);
      crc = KVL_CRCUtils.GetCRCValue(iCRCUsePosition, crc);
      crc = KVL_CRCUtils.GetCRCValue(iCRCOpposite, crc);
      crc = KVL_CRCUtils.GetCRCValue(iCRCTransIn, crc);
      crc = KVL_CRCUtils.GetCRCValue(iCRCIsOverlap, crc);
      
      uint iClipIndex = (uint)_clipIndex.GetValueOrDefault().GetHashCode();
      crc = KVL_CRCUtils.GetCRCValue(iClipIndex, crc);

      GC.KeepAlive(this);
      return true;
    }
    #endregion

      public virtual MTime Position
      {
          set { _position = value; }
      }

      public virtual MTime Shift
      {
          set { _shift = value; }
      }
  }
}
