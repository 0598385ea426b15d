/*
 * Carries the file path for a sequence command published as ISequenceLoadFromMultiCamXMLCommand.
 * The path is set through SetLoadPath. Both the can-do check and the readiness check return true,
 * so the command reports itself ready whether or not a path was given. It provides no progress, is
 * not a sub-command and does not protect the document version.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.ElrenoServices
{
  namespace Commands.Sequence
  {
    [Serializable]
    internal class SequenceLoadFromMultiCamXMLCommand : BaseSequenceCommand, ISequenceLoadFromMultiCamXMLCommand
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
            return "\"Load Sequence from MultiCam XML\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Load Sequence from MultiCam XML\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceLoadFromMultiCamXMLCommand);
      }

      public SequenceLoadFromMultiCamXMLCommand()
      {
      }
      /// <summary>
      /// Stores the path as given. Null or empty strings are accepted, and a later call replaces an
      /// earlier one.
      /// </summary>
      public virtual void SetLoadPath(string path)
      {
        _loadPath = path;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnCanDoEditSequence(SequenceHandle* iSequence)
      {
        return true;
      }
      /// <summary>
      /// Readiness does not depend on _loadPath, so an unset path is still reported as initialized.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnIsInitialized()
      {
        return true;
      }

      private string _loadPath;
    }
  }
}
