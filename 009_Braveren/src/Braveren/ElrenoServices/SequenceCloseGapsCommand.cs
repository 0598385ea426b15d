/*
 * Holds the parameters for a sequence command published as ISequenceCloseGapsCommand: a list of
 * per-track clip lists set through TrackList. The command can run against any sequence, but it
 * counts as initialized only once that list has been set. It reports no progress, no sub-command
 * status and no document-version protection.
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
    internal class SequenceCloseGapsCommand : global::BaseSequenceCommand, Braveren.TaltaNia.Commands.Sequence.ISequenceCloseGapsCommand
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
            return "\"Close Gaps\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Close Gaps\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceCloseGapsCommand);
      }

      public SequenceCloseGapsCommand()
      {
        // Starting from null means a fresh command stays uninitialized until TrackList is
        // assigned.
        _TrackList = null;
      }
      public virtual List<Braveren.TaltaNia.Commands.Sequence.CloseGapClipListInTrack> TrackList
      {
        // The list is stored by reference, so later changes to the caller's list are seen here.
        // Assigning null makes the command uninitialized again.
        set
        {
          _TrackList = value;
        }
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
      {
        return true;
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnIsInitialized()
      {
        // An empty list counts as set; only null blocks the command.
        return _TrackList != null;
      }

      private List<Braveren.TaltaNia.Commands.Sequence.CloseGapClipListInTrack> _TrackList;
    }
  }
}
