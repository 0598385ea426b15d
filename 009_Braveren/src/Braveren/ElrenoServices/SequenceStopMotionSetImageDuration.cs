/*
 * Collects input for a sequence command published as ISequenceStopMotionSetImageDuration: a list
 * of integers and two durations held as doubles. All three values are written through setters
 * only, and no check reads them. The can-do and readiness checks therefore return true before
 * anything is set. The command reports no progress, no sub-command status and no document-version
 * protection.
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
    internal class SequenceStopMotionSetImageDuration : global::BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceStopMotionSetImageDuration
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
            return "\"Set image duration\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Set image duration\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceStopMotionSetImageDuration);
      }

      public SequenceStopMotionSetImageDuration()
      {
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
      {
        return true;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnIsInitialized()
      {
        return true;
      }
      public virtual List<int> ImageList
      {
        set
        {
          // The list is stored by reference, so later changes to the caller's list are visible;
          // null is accepted.
          _imageList = value;
        }
      }
      /// <summary>
      /// Any double is accepted, including zero or negative values, and the value stays 0 if never
      /// set.
      /// </summary>
      public virtual double ImageDuration
      {
        set
        {
          _imageDuration = value;
        }
      }
      /// <summary>
      /// Kept separately from ImageDuration; both stay 0 until set.
      /// </summary>
      public virtual double OrigionDuration
      {
        set
        {
          _origionDuration = value;
        }
      }

      private List<int> _imageList;
      private double _imageDuration;
      private double _origionDuration;
    }
  }
}
