/*
 * Works like the object-level base, but casts the target pointer to TileRef* and hands it to
 * OnCanDoEditSource or OnDoEditSource. The caller gets null back when either refuses. Readiness
 * again needs both the base class's IsInitialized and the subclass's OnIsInitialized.
 */
using System;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.ElrenoServices
{
  namespace Commands.Sequence
  {
    [Serializable]
    internal abstract class BaseSourceCommand : global::BaseSingleObjectCommand
    {
      /// <summary>
      /// By default the can-do check performs the edit through OnDoEditSource and NativeEdit.Apply.
      /// ResetSourceCorrectionsCommand overrides it so that it answers without editing.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      public unsafe virtual bool OnCanDoEditSource(TileRef* iSource) { return OnDoEditSource(iSource); }
      [return: MarshalAs(UnmanagedType.U1)]
      public unsafe virtual bool OnDoEditSource(TileRef* iSource) { return NativeEdit.Apply(this, iSource); }
      // The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
      public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnCanDoEditSource((TileRef*)cpTarget) ? cpTarget : null; }
      public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditSource((TileRef*)cpTarget) ? cpTarget : null; }
      [return: MarshalAs(UnmanagedType.U1)]
      public abstract bool OnIsInitialized();

      public BaseSourceCommand()
      {
      }

      // The source is the target object of the edit.
      public virtual ID SourceId
      {
        // This property is write-only and writes _idTargetObject directly, without an IsInvalid
        // check. A value that is not an NGID is stored as null by the as-cast.
        set { _idTargetObject = value as NGID; }
      }
      public override bool IsInitialized
      {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
          return base.IsInitialized && OnIsInitialized();
        }
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override bool OnIsSimulateAbsolute()
      {
        return true;
      }
    }
  }
}
