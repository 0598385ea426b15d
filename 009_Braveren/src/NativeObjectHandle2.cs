/*
 * Holds a raw pointer to a native object and exposes it through a static accessor, a public getter
 * and a protected getter. Both disposal and ReleaseTarget go through Release.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

public partial class NativeObjectHandle2 : CDisposableInstance, IDisposable {
    private unsafe NativeSize16* _t;
    private void ReleaseTarget() {
      Release();
    }
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
      Release();
    }
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    [SpecialName]
    public static unsafe NativeSize16* op_MemberSelection(NativeObjectHandle2 Other) {
      // Reads another handle's pointer; passing a null handle throws NullReferenceException.
      return Other._t;
    }
    public unsafe NativeSize16* GetNative() {
      return _t;
    }
    protected unsafe NativeSize16* GetNativeProtected() {
      return _t;
    }
}
