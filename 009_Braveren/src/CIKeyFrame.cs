/*
 * Wraps an owned keyframe handle and exposes the keyframe's time and XML property text as
 * read-only values. Disposing runs Refresh first and then disposes the handle.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.SymbolStore;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;

internal class CIKeyFrame : IKeyFrame, IDisposable
{
  /// <summary>
  /// Owned by this wrapper and released only through Dispose(bool).
  /// </summary>
  private readonly KeyFrameHandle _keyFrame;
  private string _xmlProperty;
  private MTime _position;

  /// <summary>
  /// The keyframe's time and its property values (XML).
  /// </summary>
  public virtual MTime Position
  {
    get { return _position; }
  }

  public virtual string Property
  {
    get { return _xmlProperty; }
  }

  public void Refresh() {
  }
  [HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
    if (disposing)
    {
      // The finally block disposes the handle even when Refresh throws.
      try
      {
        Refresh();
      }
      finally
      {
        _keyFrame.Dispose();
      }
    }
  }
  public void Dispose() {
    // Finalization is suppressed because Dispose(true) has already released the handle.
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}
