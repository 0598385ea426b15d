/*
 * Gathers input for a sequence command published as ISequenceStopMotionInsertFrame: a list of file
 * names, an integer position, a frame length and a frames-per-image count. Each value is written
 * through a setter only and none is checked. The can-do and readiness checks therefore both pass
 * even before anything is set. The command reports no progress, no sub-command status and no
 * document-version protection.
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
    internal class SequenceStopMotionInsertFrame : global::BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceStopMotionInsertFrame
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
            return "\"Insert file into StopMotion project\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Insert file into StopMotion project\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceStopMotionInsertFrame);
      }

      public SequenceStopMotionInsertFrame()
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
      public virtual IList<string> FileList
      {
        set
        {
          // The list is stored by reference, so the caller's later changes to it are visible here;
          // null is accepted.
          _fileList = value;
        }
      }
      public virtual int nPos
      {
        set
        {
          // Accepts any int, negatives included, and stays 0 if never set.
          _nPos = value;
        }
      }
      public virtual double FrameLenth
      {
        set
        {
          _frameLenth = value;
        }
      }
      public virtual int FramesPerImage
      {
        set
        {
          // Stays 0 when never set, since the constructor assigns no default.
          _framesPerImage = value;
        }
      }

      private IList<string> _fileList;
      private int _nPos;
      private double _frameLenth;
      private int _framesPerImage;
    }
  }
}
