/*
 * Collects settings for a sequence command published as ISequenceStopMotionDealCropCommand: an
 * OperatorId for the property, a key snap tolerance, a keyframe sync flag and a list of
 * DealCropParam entries. All are written through setters only. Neither the can-do check nor
 * OnIsInitialized looks at them, so the command reports ready even with nothing set. It provides
 * no progress, is not a sub-command and leaves the document version unprotected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.ElrenoServices
{
  namespace Commands.Sequence
  {
    [Serializable]
    internal class SequenceStopMotionDealCropCommand : global::BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceStopMotionDealCropCommand
    {
      public override bool ProvidesProgress
      {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
          unsafe
          {
            return false;
          }
        }
      }

      public override bool SubCommand
      {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
          unsafe
          {
            return false;
          }
        }
      }

      public override bool ProtectDocumentVesion
      {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
          unsafe
          {
            return false;
          }
        }
      }

      public override string Name
      {
        get
        {
          unsafe
          {
            return "\"Deal corp\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Deal corp\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceStopMotionDealCropCommand);
      }

      public SequenceStopMotionDealCropCommand()
      {
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
      {
        return true;
      }
      /// <summary>
      /// Returns true unconditionally, so a missing Params list does not make the command unready.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnIsInitialized()
      {
        return true;
      }
      public virtual OperatorId Property
      {
        set
        {
          _property = value;
        }
      }
      public virtual MTime KeySnapTolerance
      {
        set
        {
          _KeySnapTolerance = value;
        }
      }
      public virtual bool SyncKeyframes
      {
        // The flag is marshalled as a one-byte bool, matching the bool getters of the command.
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
          _syncKeyframes = value;
        }
      }
      public virtual List<Braveren.TaltaNia.Commands.Sequence.DealCropParam> Params
      {
        // The list is stored by reference; null is accepted and does not affect readiness.
        set
        {
          _params = value;
        }
      }

      private List<Braveren.TaltaNia.Commands.Sequence.DealCropParam> _params;
      private bool _syncKeyframes;
      private MTime _KeySnapTolerance;
      private OperatorId _property;
      private uint _clipIndex;
    }
  }
}
