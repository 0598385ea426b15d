/*
 * Defines the source command published under IResetSourceCorrectionsCommand. It reports no
 * progress, is not a sub-command and leaves the document version unprotected. It takes no
 * parameters, so its own readiness check always passes. Its can-do check answers from that
 * readiness check instead of running the edit, and the edit itself is the OnDoEditSource inherited
 * from BaseSourceCommand.
 */
using System;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.ElrenoServices
{
  namespace Commands.Sequence
  {
    [Serializable]
    internal class ResetSourceCorrectionsCommand : Braveren.ElrenoServices.Commands.Sequence.BaseSourceCommand, IResetSourceCorrectionsCommand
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
            return "\"Reset source corrections\"";
          }
        }
      }

      public override string Description
      {
        get
        {
          unsafe
          {
            return "\"Reset source corrections\"";
          }
        }
      }

      public override Type GetPublicType()
      {
        return typeof(IResetSourceCorrectionsCommand);
      }

      /// <summary>
      /// Overriding this keeps the can-do query from calling OnDoEditSource, which in
      /// BaseSourceCommand applies the edit through NativeEdit.Apply.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      public override unsafe bool OnCanDoEditSource(TileRef* iSource)
      {
        return OnIsInitialized();
      }
      [return: MarshalAs(UnmanagedType.U1)]
      public override bool OnIsInitialized()
      {
        return true;
      }

      public ResetSourceCorrectionsCommand()
      {
      }
    }
  }
}
