/*
 * Owns one native mtime allocation, hands out its raw pointer through Obj and op_MemberSelection,
 * and frees it once when disposed.
 */
using System;

  // Owns a native mtime value and releases it when disposed
  public partial class NativeTimeHandle : CDisposableInstance, System.IDisposable
  {
    private unsafe vfcore.mtime* _t;

    private unsafe void ReleaseNative()
    {
      DisposableInstanceTracker.RemoveInstance(this);
      // Clearing the field before deleting makes a second dispose find null and free nothing;
      // afterwards Obj returns null.
      vfcore.mtime* time = _t;
      _t = null;
      if (time != null)
      {
        NativeModule.Delete((void*)time, 8UL);
      }
      System.GC.KeepAlive(this);
    }

    public static unsafe vfcore.mtime* op_MemberSelection(NativeTimeHandle Ptr)
    {
      return Ptr._t;
    }

    public unsafe vfcore.mtime* Obj()
    {
      return _t;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      ReleaseNative();
    }

    public void Dispose()
    {
      this.Dispose(true);
      System.GC.SuppressFinalize(this);
    }
  }
