/*
 * Carries a byte-array mask with track and clip indices for a sequence command published as
 * ISequenceSetClipVectorColorBrushMaskCommand. The mask is the one required value: OnIsInitialized
 * is true only once it is non-null. The can-do check answers with IsInitialized instead of a fixed
 * true. Track and clip indices stay 0 unless set.
 */
using Braveren.ElrenoServices;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.ElrenoServices
{
  namespace Commands.Sequence
  {
    [Serializable]
    internal class SequenceSetClipVectorColorBrushMaskCommand : global::BaseSequenceCommand, ISequenceSetClipVectorColorBrushMaskCommand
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
            return "\"Set Clip BrushMask\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Set Clip BrushMask\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceSetClipVectorColorBrushMaskCommand);
      }

      public SequenceSetClipVectorColorBrushMaskCommand()
      {
        _brushMask = null;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
      {
        // Answers through the IsInitialized property rather than returning true, so the edit is
        // allowed only while the command reports itself initialized.
        return IsInitialized;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnIsInitialized()
      {
        // An empty array counts as set; only null keeps the command unready.
        return _brushMask != null;
      }
      public virtual uint TrackIndex
      {
        set
        {
          _uTrackIndex = value;
        }
      }
      public virtual uint ClipIndex
      {
        set
        {
          _uClipIndex = value;
        }
      }
      public virtual byte[] BrushMask
      {
        set
        {
          // The array is kept by reference, not copied, so changes the caller makes to it
          // afterwards show up in the command.
          _brushMask = value;
        }
      }

      private uint _uTrackIndex;
      private uint _uClipIndex;
      private byte[] _brushMask;
    }
  }
}
