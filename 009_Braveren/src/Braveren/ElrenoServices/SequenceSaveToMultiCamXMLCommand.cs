/*
 * Carries the output path for a sequence command published as ISequenceSaveToMultiCamXMLCommand.
 * The path comes either directly from SetSavePath or from SaveTempXml, which builds it in the
 * system temp folder. Both write the same field, so whichever runs last decides the target.
 * Readiness and the can-do check always return true, so an unset path does not block the command.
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
    internal class SequenceSaveToMultiCamXMLCommand : BaseSequenceCommand, ISequenceSaveToMultiCamXMLCommand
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
            return "\"Save Sequence To MultiCam XML\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Save Sequence To MultiCam XML\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(ISequenceSaveToMultiCamXMLCommand);
      }

      public SequenceSaveToMultiCamXMLCommand()
      {
      }
      /// <summary>
      /// Stores the path unchanged; a later SaveTempXml call overwrites it.
      /// </summary>
      public virtual void SetSavePath(string path)
      {
        _savePath = path;
      }

      /// <summary>
      /// Saves to a temporary XML file named after the multicam project instead of a chosen path.
      /// </summary>
      public virtual void SaveTempXml(string MCAMPath)
      {
        // For example, an MCAMPath ending in "show.mcam" gives the temp folder combined with
        // "show.xml". Only the file name is kept, so projects with the same name in different
        // folders map to one temp file.
        _savePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(MCAMPath) + ".xml");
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

      private string _savePath;
    }
  }
}
