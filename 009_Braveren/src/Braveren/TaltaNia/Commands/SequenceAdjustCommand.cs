/*
 * Holds the settings for a sequence adjust command: a shift, a position, a track index, a snap
 * frame count, a trim-both flag and a PAZ keyframe removal flag, all set through write-only
 * properties. OnIsInitialized reports the command ready only once shift, position and track index
 * have been set, since the other settings get defaults in the constructor. CalculateCRC adds each
 * setting's hash to the running checksum after the base class has added its own. A private helper
 * walks an operator's parameters recursively, building actions that move each keyframe earlier by
 * a shift, and applies them in one call to the operator property helper.
 */
using System;
using System.Collections.Generic;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.Commands
{
  [Serializable]
  internal class SequenceAdjustCommand : BaseSequenceCommand, ISequenceAdjustCommand
  {
    /// <summary>
    /// These three are nullable so that "never set" can be told apart from a zero value;
    /// OnIsInitialized tests exactly these three.
    /// </summary>
    private MTime? _shift;
    private MTime? _position;
    private uint? _trackIndex;
    private int _snapFrames;
    private bool _trimBoth;
    private bool _needRemovePAZKeyframe;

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
      get { return "\"Adjust Sequence\""; }
    }
    public override String Description
    {
      get { return "\"Adjust Sequence\""; }
    }

    /// <summary>
    /// The public type of this instance.
    /// </summary>
    public override Type GetPublicType()
    {
      return typeof(ISequenceAdjustCommand);
    }

    /// <summary>
    /// Default ctor (automatically called by the persistence infrastructure)
    /// </summary>
    public SequenceAdjustCommand()
    {
      _snapFrames = 0;
      _trimBoth = false;
      _needRemovePAZKeyframe = false;
    }

    #endregion
    #region Property Accessors
    public virtual uint TrackIndex
    {
      set { _trackIndex = value; }
    }

    public virtual int SnapFrames
    {
      set { _snapFrames = value; }
    }

    public virtual bool TrimBoth
    {
      set { _trimBoth = value; }
    }
    public virtual bool NeedRemovePAZKeyframe
    {
      set { _needRemovePAZKeyframe = value; }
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
      // For example, setting Shift and Position but not TrackIndex gives false, because the uint?
      // field stays null until its setter runs.
      return _shift.HasValue && _position.HasValue && _trackIndex.HasValue;
    }






    /// <summary>
    /// An unset nullable adds the hash of its type's default value, so an unset track index and a
    /// track index of 0 add the same value.
    /// </summary>
    public override bool CalculateCRC(ref uint crc)
    {
      base.CalculateCRC(ref crc);
      
      uint iCRCShift = (uint)_shift.GetValueOrDefault().GetHashCode();
      crc = KVL_CRCUtils.GetCRCValue(iCRCShift, crc);
      
      uint iCRCPosition = (uint)_position.GetValueOrDefault().GetHashCode();
      crc = KVL_CRCUtils.GetCRCValue(iCRCPosition, crc);
      
      uint iCRCTrackIndex = (uint)_trackIndex.GetValueOrDefault().GetHashCode();
      uint iCRCSnapOffset = (uint)_snapFrames.GetHashCode();
      
      uint iCRCTrimBoth = (uint)_trimBoth.GetHashCode();

      // The values are combined as track index, trim-both, then snap frames, which is not the
      // order they were computed in. Any change to this order changes the resulting checksum.
      crc = KVL_CRCUtils.GetCRCValue(iCRCTrackIndex, crc);
      crc = KVL_CRCUtils.GetCRCValue(iCRCTrimBoth, crc);
      crc = KVL_CRCUtils.GetCRCValue(iCRCSnapOffset, crc);
      
      uint iCRCPAZKeyframe = (uint)_needRemovePAZKeyframe.GetHashCode();
      crc = KVL_CRCUtils.GetCRCValue(iCRCPAZKeyframe, crc);

      // Keeps this instance reachable by the garbage collector until this point in the method.
      GC.KeepAlive(this);
      return true;
    }
    /// <summary>
    /// Returns the operator produced by the helper, or the input unchanged when it or its parameter
    /// list is null.
    /// </summary>
    private IOperatorProperty AdjsutAbsoluteKeyFrameTime(IOperatorProperty iEP, MTime shiftTime)
    {
      if (iEP != null && iEP.Parameters != null)
      {
        int i;
        IParameter ipara;
        TypedParameterValue<IOperatorProperty[]> ipData;
        IList<Keyframe> ikeyFrames;
        Keyframe kf, mkf;
        IList<IParameter> iparams = iEP.Parameters;
        List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
        for (i = 0; i < iparams.Count; i++)
        {
          ipara = iparams[i];
          if (ipara != null)
          {
            if (ipara.ValueType == ParameterType.SubProp)//嵌套的算子
            {
              // Nested operators are read at time 0. Each one is shifted by a recursive call, and
              // the results replace the whole array through a single SetValue action keyed at time
              // 0 with linear interpolation.
              ipData = ipara.InterpolatedValue((MTime)0) as TypedParameterValue<IOperatorProperty[]>;
              // A null or empty nested array adds no action, so that parameter stays as it is.
              if (ipData != null && ipData.Value != null && ipData.Value.Length > 0)
              {
                int j;
                IOperatorProperty subP;
                var vfxOps = new List<IOperatorProperty>();
                for (j = 0; j < ipData.Value.Length; j++)
                {
                  subP = ipData.Value[j];
                  subP = AdjsutAbsoluteKeyFrameTime(subP, shiftTime);
                  vfxOps.Add(subP);
                }
                var add_ipData = new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, vfxOps.ToArray());
                OperatorInterpolationAction ppAction = new OperatorInterpolationAction();
                ppAction.type = OperatorInterpolationActionType.SetValue;
                ppAction.ParameterID = ipara.ID;
                var add_point = new ParameterPoint(add_ipData, new MTime(0));
                var add_kf = new Keyframe(add_point, null, InterpolationTypes.Linear, default(TimeInterpolation));
                ppAction.key = add_kf;
                actions.Add(ppAction);
              }
            }
            else if (ipara.KeyframesEnabled)//正常的关键帧
            {
              ikeyFrames = ipara.Keyframes;
              if (ikeyFrames != null)
              {
                for (int j = 0; j < ikeyFrames.Count; j++)
                {
                  kf = ikeyFrames[j];
                  OperatorInterpolationAction ppAction = new OperatorInterpolationAction();
                  ppAction.type = OperatorInterpolationActionType.ModifyKeyframe;
                  ppAction.ParameterID = ipara.ID;
                  ppAction.key = kf;
                  // The shift is subtracted, so a positive shift moves keys earlier. For example,
                  // a key at 10 s with a shift of 2 s ends up at 8 s. Its value, anchor points and
                  // both interpolations are carried over unchanged.
                  MTime modifyTime = kf.key.Time - shiftTime;
                  var ptNew = new ParameterPoint(kf.key.Value, modifyTime);
                  // The new key is marked as absolute time, so the subtracted time is kept as
                  // given rather than read relative to anything.
                  ptNew.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE;
                  mkf = new Braveren.TaltaNia.Keyframe(ptNew, kf.AnchorPoints, kf.Interpolation, kf.TimeInterpolation);
                  ppAction.ModifiedKey = mkf;

                  actions.Add(ppAction);
                }
              }
            }
          }
        }
        // All collected actions go to the helper in one call, including when the list is empty.
        return PublicInterface.Get<IOperatorPropertyHelper>().ModifyOperator(iEP, actions.ToArray(), new MTime(0));
        
      }
      return iEP;
    }
    #endregion

      /// <summary>
      /// Position and Shift have no getters, so only the CRC and readiness checks read these
      /// fields.
      /// </summary>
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
