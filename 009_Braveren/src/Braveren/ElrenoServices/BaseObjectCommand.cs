/*
 * Routes the single-object edit hooks of BaseSingleObjectCommand to an object-level pair.
 * OnCanDoEdit and OnDoEdit cast the resolved target to HookHandle* and call OnCanDoEditObject or
 * OnDoEditObject. Each returns the same target on success or null on refusal. A command is ready
 * only when the base class is initialized and the subclass's OnIsInitialized agrees, and SetObject
 * picks the target before the edit runs.
 */
using System;
using System.Runtime.InteropServices;
using vfcore;

namespace Braveren.ElrenoServices
{
  namespace Commands.Sequence
  {
    [Serializable]
    internal abstract class BaseObjectCommand : BaseSingleObjectCommand
    {
      /// <summary>
      /// Unless a subclass overrides it, the can-do check runs OnDoEditObject, so it goes through
      /// the same NativeEdit.Apply call as the edit itself.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      public unsafe virtual bool OnCanDoEditObject(HookHandle* cObject) { return OnDoEditObject(cObject); }
      [return: MarshalAs(UnmanagedType.U1)]
      public unsafe virtual bool OnDoEditObject(HookHandle* cObject) { return NativeEdit.Apply(this, cObject); }
      // The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
      public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnCanDoEditObject((HookHandle*)cpTarget) ? cpTarget : null; }
      public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditObject((HookHandle*)cpTarget) ? cpTarget : null; }
      [return: MarshalAs(UnmanagedType.U1)]
      public abstract bool OnIsInitialized();

      public BaseObjectCommand()
      {
      }
      public override Braveren.AppFramework.CommandContext TargetContext
      {
        get
        {
          return CommandContext.Empty;
        }
      }
      public override Braveren.AppFramework.CommandContext OperationContext
      {
        get
        {
          return CommandContext.Empty;
        }
      }
      public override bool IsInitialized
      {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
          // The && stops early, so OnIsInitialized is not called while the base class reports
          // false.
          return base.IsInitialized && OnIsInitialized();
        }
      }

      /// <summary>
      /// An invalid id is refused with false and leaves TargetObjectId as it was. An id that is not
      /// an NGID passes the check but is stored as null by the as-cast.
      /// </summary>
      [return: MarshalAs(UnmanagedType.U1)]
      public virtual bool SetObject(ID objectId)
      {
        if (objectId.IsInvalid())
        {
          return false;
        }
        TargetObjectId = objectId as NGID;
        return true;
      }

      [return: MarshalAs(UnmanagedType.U1)]
      public override bool OnIsSimulateAbsolute()
      {
        return true;
      }
    }
  }
}
