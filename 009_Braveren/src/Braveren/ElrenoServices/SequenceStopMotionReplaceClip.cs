/*
 * Collects input for a sequence command published as ISequenceStopMotionReplaceClip: a list of
 * ReplaceParam entries, a frame length as a double and an image duration as an int. The values are
 * only written, never checked. The command therefore counts as initialized and editable whether or
 * not they were set. It reports no progress, is not a sub-command and does not protect the
 * document version.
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
    internal class SequenceStopMotionReplaceClip : global::BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceStopMotionReplaceClip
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
            return "\"Repalce clip\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Repalce clip\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceStopMotionReplaceClip);
      }

      public SequenceStopMotionReplaceClip()
      {
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
      {
        return true;
      }
      /// <summary>
      /// Readiness ignores the list, so a null ReplaceList still passes.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnIsInitialized()
      {
        return true;
      }
      public virtual List<ReplaceParam> ReplaceList
      {
        set
        {
          // The list is kept by reference, so the caller's later edits to it are seen by the
          // command.
          _replaceList = value;
        }
      }
      public virtual double FrameLenth
      {
        set
        {
          _frameLenth = value;
        }
      }
      /// <summary>
      /// Held as an int, unlike the double ImageDuration of SequenceStopMotionSetImageDuration;
      /// unset, it stays 0.
      /// </summary>
      public virtual int ImageDuration
      {
        set
        {
          _imageDuration = value;
        }
      }

      private List<ReplaceParam> _replaceList;
      private int _imageDuration;
      private double _frameLenth;
    }
  }
}
