using System;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.ElrenoServices
{
  namespace Commands.Sequence
  {
    /// <summary>
    /// Command that replaces one clip on a track. Every index starts at uint.MaxValue as a "not
    /// set" sentinel.
    /// </summary>
    [Serializable]
    internal class SequenceReplaceClipCommand : Braveren.ElrenoServices.Commands.Sequence.BaseSequenceCommand, ISequenceReplaceClipCommand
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
        // uint.MaxValue means unset, so a real index of uint.MaxValue would be treated as missing.
        _trackIndex = uint.MaxValue;
        _clipIndex = uint.MaxValue;
        _sourceEffectTrackIndex = uint.MaxValue;
        _sourceEffectClipIndex = uint.MaxValue;
        // MTime.Unassigned keeps the command uninitialized until a position is assigned.
        _position = MTime.Unassigned;
        _insertInfo = null;
        _snapFrames = 0;
        // SC_None is the default when no source categories are set.
        _sourceCategories = SourceCategories.SC_None;
      }
      public virtual int SnapFrames
      {
        set
        {
          _snapFrames = value;
        }
      }
      public virtual Braveren.ElrenoServices.SourceCategories Categories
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
        // All five values must be set: insert info, an assigned position, both indices and a time
        // shift. The source-effect indices, snap frames and categories are optional here.
        return _insertInfo != null
            && _position.IsAssigned
            && _trackIndex != uint.MaxValue
            && _timeShift.HasValue
            && _clipIndex != uint.MaxValue;
      }

      private object _insertInfo;
      private Braveren.ElrenoServices.MTime _position;
      private uint _trackIndex;
      private uint _clipIndex;
      private uint _sourceEffectTrackIndex;
      private uint _sourceEffectClipIndex;
      private Braveren.ElrenoServices.MTime? _timeShift;
      private int _snapFrames;
      private Braveren.ElrenoServices.SourceCategories _sourceCategories;
      private uint _virtualTrackIndex;
      private MTime _virtualMediaBeginTime;
      private string _virtualTrackName;
    }
  }
}
