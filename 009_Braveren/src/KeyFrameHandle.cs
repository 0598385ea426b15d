/*
 * Holds a raw pointer to a native keyframe. Assignment goes through a native call. Releasing or
 * disposing only sets the pointer to null and does not free the keyframe.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;

public partial class KeyFrameHandle : CDisposableInstance, IDisposable
{
  private unsafe CNGKeyframe* _t;
  private void ReleaseTarget()
  {
    Release();
  }

  [SpecialName]
  public unsafe KeyFrameHandle op_Assign(CNGKeyframe* pT)
  {
    NativeMethods.AssignKeyFrame(_t, pT);
    // KeepAlive keeps this handle from being collected while the native assignment runs.
    GC.KeepAlive(this);
    return this;
  }

  /// <summary>
  /// Returns the raw pointer, which is null after Dispose or ReleaseTarget.
  /// </summary>
  public unsafe CNGKeyframe* Obj()
  {
    return _t;
  }

  [HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    Release();
  }

  public void Dispose()
  {
    Dispose(disposing: true);
    GC.SuppressFinalize(this);
  }

  // Lets go of the native keyframe; the engine owns its memory.
  private unsafe void Release()
  {
    _t = null;
  }
}
