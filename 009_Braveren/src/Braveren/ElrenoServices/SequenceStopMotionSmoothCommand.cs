/*
 * Collects parameters for a sequence command published as ISequenceStopMotionSmoothCommand: an
 * OperatorId for the effect, an on/off flag, a window size, an array of interpolation actions,
 * several MTime spans and a list of integers. Only the window size gets a constructor default, 50.
 * Every other value stays at its field default until its setter runs. None of the values is
 * checked, so the can-do and readiness checks pass at once. The command reports no progress, no
 * sub-command status and no document-version protection.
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
    internal class SequenceStopMotionSmoothCommand : global::BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceStopMotionSmoothCommand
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
            return "\"Smooth\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Smooth\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceStopMotionSmoothCommand);
      }

      public SequenceStopMotionSmoothCommand()
      {
        // 50 is the window size used when WinSize is never set. The setter replaces it with any
        // double, zero and negatives included.
        _winSize = 50;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
      {
        return true;
      }
      /// <summary>
      /// Returns true without looking at any field, so a command with no effect or list set still
      /// reports as initialized.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnIsInitialized()
      {
        return true;
      }
      public virtual OperatorId SmoothEffect
      {
        set
        {
          _smoothEffect = value;
        }
      }
      public virtual bool DoSmooth
      {
        // Marshalled as a one-byte bool, as the getters of this command are.
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
          _doSmooth = value;
        }
      }
      public virtual double WinSize
      {
        set
        {
          _winSize = value;
        }
      }
      public virtual OperatorInterpolationAction[] Action
      {
        set
        {
          // The array is kept by reference, so later changes to its elements by the caller are
          // seen here; null is accepted.
          _action = value;
        }
      }

      public virtual MTime KeySnapTolerance
      {
        set
        {
          _KeySnapTolerance = value;
        }
      }

      public virtual MTime FrameLenth
      {
        set
        {
          _frameLenth = value;
        }
      }

      public virtual MTime TransitionDuration
      {
        set
        {
          _transitionDuration = value;
        }
      }

      public virtual MTime ClipDuration
      {
        set
        {
          _ClipDuration = value;
        }
      }

      public virtual List<int> ImageList
      {
        set
        {
          // Stored by reference like the action array; an unset list stays null.
          _imageList = value;
        }
      }

      private OperatorId _smoothEffect;
      private bool _doSmooth;
      private double _winSize;
      private OperatorInterpolationAction[] _action;

      private MTime _KeySnapTolerance;
      private MTime _frameLenth;
      private MTime _transitionDuration;
      private MTime _ClipDuration;
      private List<int> _imageList;
    }
  }
}
