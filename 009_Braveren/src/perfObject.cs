/*
 * Disposable object holding a runtime object handle. The default constructor creates the handle,
 * while the pointer constructor leaves _pObj null. IsKindOf always returns false, the debug id is
 * empty, and disposal does nothing beyond suppressing finalization.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.SymbolStore;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

public class perfObject : IDisposable
{
  protected RtObjectHandle _pObj;

  /// <summary>
  /// Ignores pObj, so _pObj stays null.
  /// </summary>
  public unsafe perfObject(ChannelHandle* pObj)
  {
  }

  public perfObject()
  {
    _pObj = new RtObjectHandle();
  }

  private void ReleaseObject() {
  }
  private void Cleanup() {
  }

  public virtual unsafe void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype) {
  }

  /// <summary>
  /// Returns false for every class id.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public unsafe bool IsKindOf(_GUID* classId) {
    return false;
  }

  protected virtual string GetDebugIdString() {
    return "";
  }

  [HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
  }
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}
