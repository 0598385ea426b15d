/*
 * Carries a list of integers for a sequence command published as ISequenceStopMotionDeleteFrame.
 * The list is the command's only input and is set through the write-only DeleteList property. The
 * can-do check and the readiness check both return true regardless of it. Progress, sub-command
 * status and document-version protection are all reported as false.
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
    internal class SequenceStopMotionDeleteFrame : global::BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceStopMotionDeleteFrame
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
            return "\"Delete frames\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Delete frames\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceStopMotionDeleteFrame);
      }

      public SequenceStopMotionDeleteFrame()
      {
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
      {
        return true;
      }
      /// <summary>
      /// Readiness does not depend on _deleteList, so a command without a list still reports as
      /// initialized.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnIsInitialized()
      {
        return true;
      }
      public virtual List<int> DeleteList
      {
        set
        {
          // The list is kept by reference, so later changes to the caller's list are seen by the
          // command. Null or an empty list is accepted.
          _deleteList = value;
        }
      }

      private List<int> _deleteList;
    }
  }
}
