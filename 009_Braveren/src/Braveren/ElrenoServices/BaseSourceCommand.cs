using System;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.ElrenoServices
{
  namespace Commands.Sequence
  {
    /// <summary>
    /// Base for commands that edit a source tile. Subclasses supply the edit and their own
    /// readiness check.
    /// </summary>
    [Serializable]
    internal abstract class BaseSourceCommand : Braveren.ElrenoServices.Commands.Sequence.BaseSingleObjectCommand
    {
      [return: MarshalAs(UnmanagedType.U1)]
      public abstract unsafe bool OnCanDoEditSource(TileRef* iSource);
      [return: MarshalAs(UnmanagedType.U1)]
      public abstract unsafe bool OnDoEditSource(TileRef* iSource);
      [return: MarshalAs(UnmanagedType.U1)]
      public abstract bool OnIsInitialized();

      public BaseSourceCommand()
      {
      }
      public override bool IsInitialized
      {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
          // Both the base checks and the subclass check must pass.
          return base.IsInitialized && OnIsInitialized();
        }
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override bool OnIsSimulateAbsolute()
      {
        // Source edits are simulated as absolute.
        return true;
      }
    }
  }
}
