/*
 * Holds record-in and record-out times plus track and clip indices for a sequence command
 * published as ISequenceSetClipCommand. Unlike the other sequence commands here, it can report
 * itself as a sub-command. The SubCommand getter returns whatever the Subcommand setter last
 * stored, and this is false by default. Readiness always passes, so none of the values has to be
 * set.
 */
using System;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.ElrenoServices
{
  namespace Commands.Sequence
  {
    [Serializable]
    internal class SequenceSetClipCommand : global::BaseSequenceCommand, ISequenceSetClipCommand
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
            // Reads the flag written by the Subcommand setter below; the two members differ only
            // in the letter case of their names.
            return _subCommand;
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
            return "\"Set Clip\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Set Clip\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceSetClipCommand);
      }

      public SequenceSetClipCommand()
      {
        _subCommand = false;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnIsInitialized()
      {
        return true;
      }

      /// <summary>
      /// Write side of the SubCommand flag, marshalled as a one-byte bool like the getters.
      /// </summary>
      public virtual bool Subcommand
      {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
          _subCommand = value;
        }
      }
      public virtual Braveren.TaltaNia.MTime RecIn
      {
        set
        {
          _recIn = value;
        }
      }
      public virtual Braveren.TaltaNia.MTime RecOut
      {
        set
        {
          _recOut = value;
        }
      }
      /// <summary>
      /// No unset marker is used for these indices, so an index that was never set stays 0.
      /// </summary>
      public virtual uint TrackIndex
      {
        set
        {
          _trackIndex = value;
        }
      }
      public virtual uint ClipIndex
      {
        set
        {
          _clipIndex = value;
        }
      }

      private bool _subCommand;
      private Braveren.TaltaNia.MTime _recIn;
      private Braveren.TaltaNia.MTime _recOut;
      private uint _trackIndex;
      private uint _clipIndex;
    }
  }
}
