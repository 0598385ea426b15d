/*
 * Collects the parameters of a sequence command published as ISequenceReplaceClipCommand, all set
 * through write-only properties. Indices start at uint.MaxValue and the position at
 * MTime.Unassigned, so OnIsInitialized can tell which values were supplied. The command is ready
 * only when insert info, position, track index, clip index and time shift have all been set. The
 * source-effect indices, snap frames, categories and virtual-track values are optional and keep
 * their defaults when not set.
 */
using System;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.ElrenoServices
{
  namespace Commands.Sequence
  {
    [Serializable]
    internal class SequenceReplaceClipCommand : global::BaseSequenceCommand, ISequenceReplaceClipCommand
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
            return "\"Replace Clip\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Replace Clip\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceReplaceClipCommand);
      }

      public SequenceReplaceClipCommand()
      {
        // uint.MaxValue marks an index as not set. OnIsInitialized checks the track and clip
        // indices against it, so passing uint.MaxValue as a real index leaves the command unready.
        _trackIndex = uint.MaxValue;
        _clipIndex = uint.MaxValue;
        _sourceEffectTrackIndex = uint.MaxValue;
        _sourceEffectClipIndex = uint.MaxValue;
        // Position must replace MTime.Unassigned with an assigned time before OnIsInitialized
        // accepts the command.
        _position = MTime.Unassigned;
        _insertInfo = null;
        // Zero snap frames is the value used when SnapFrames is never set.
        _snapFrames = 0;
        // None is the default when no source categories are set.
        _sourceCategories = Braveren.TaltaNia.Commands.Sequence.SourceCategories.None;
      }
      public virtual int SnapFrames
      {
        set
        {
          _snapFrames = value;
        }
      }
      public virtual Braveren.TaltaNia.Commands.Sequence.SourceCategories Categories
      {
        set
        {
          _sourceCategories = value;
        }
      }

      public virtual MTime VirtualMediaBeginTime
      {
        set
        {
          _virtualMediaBeginTime = value;
        }
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnIsInitialized()
      {
        // For example, right after the constructor this is false because _insertInfo is null.
        // Setting InsertInfo, Position to an assigned time, TrackIndex to 2, ClipIndex to 0 and
        // TimeShift makes every term true, while the source-effect indices may stay at
        // uint.MaxValue.
        return _insertInfo != null
            && _position.IsAssigned
            && _trackIndex != uint.MaxValue
            && _timeShift.HasValue
            && _clipIndex != uint.MaxValue;
      }

      /// <summary>
      /// Typed as object but written only through the RecordInsertInfo setter; null means not set.
      /// </summary>
      private object _insertInfo;
      private Braveren.TaltaNia.MTime _position;
      private uint _trackIndex;
      private uint _clipIndex;
      private uint _sourceEffectTrackIndex;
      private uint _sourceEffectClipIndex;
      /// <summary>
      /// Nullable so that an unset time shift can be told apart. Any assignment through TimeShift,
      /// even of MTime.Unassigned, gives it a value.
      /// </summary>
      private Braveren.TaltaNia.MTime? _timeShift;
      private int _snapFrames;
      private Braveren.TaltaNia.Commands.Sequence.SourceCategories _sourceCategories;
      /// <summary>
      /// Not set in the constructor, so these keep their field defaults until the virtual-track
      /// setters run.
      /// </summary>
      private uint _virtualTrackIndex;
      private MTime _virtualMediaBeginTime;
      private string _virtualTrackName;

        public virtual uint ClipIndex
        {
            set { _clipIndex = value; }
        }

        public virtual RecordInsertInfo InsertInfo
        {
            set { _insertInfo = value; }
        }

        public virtual MTime Position
        {
            set { _position = value; }
        }

        public virtual uint SourceEffectClipIndex
        {
            set { _sourceEffectClipIndex = value; }
        }

        public virtual uint SourceEffectTrackIndex
        {
            set { _sourceEffectTrackIndex = value; }
        }

        public virtual MTime TimeShift
        {
            set { _timeShift = value; }
        }

        public virtual uint TrackIndex
        {
            set { _trackIndex = value; }
        }

        public virtual uint VirtualTrackIndex
        {
            set { _virtualTrackIndex = value; }
        }

        public virtual string VirtualTrackName
        {
            set { _virtualTrackName = value; }
        }
    }
  }
}
