/*
 * Media object over a native handle that returns interface views by type. As<T> returns a lazily
 * created image source, or the object itself for metadata and display info, and Is<T> reports
 * whether any of these three views matches T. Disposing calls Touch and then disposes the native
 * handle.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;

internal partial class CMediaObject : IMediaObject, IMediaMetaData, IDisplayInfo, IDisposable
{
  private readonly NativeObjectHandle2 _cpiNGMediaObject;
  private Guid _mediaGuid;
  private CMediaObjectImageSource _imageSource;

  public virtual T As<T>()
  {
    // This test is true when T is IImageSource or any type IImageSource converts to, so
    // As<object>() also returns the image source.
    if (typeof(T).IsAssignableFrom(typeof(IImageSource)))
    {
      // The source is created once and cached, and a non-empty GUID takes precedence over
      // TargetPath.
      if (_imageSource == null)
      {
        if (_mediaGuid != Guid.Empty)
        {
          _imageSource = new CMediaObjectImageSource(_mediaGuid);
        }
        else
        {
          _imageSource = new CMediaObjectImageSource(TargetPath);
        }
      }
      return (T)(object)_imageSource;
    }
    if (typeof(T).IsAssignableFrom(typeof(IMediaMetaData)))
    {
      return (T)(object)this;
    }
    if (typeof(T).IsAssignableFrom(typeof(IDisplayInfo)))
    {
      return (T)(object)this;
    }

    // Any other T gives default(T), which is null for interfaces.
    return default(T);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool Is<T>()
  {
    return typeof(T).IsAssignableFrom(typeof(IImageSource)) || typeof(T).IsAssignableFrom(typeof(IMediaMetaData)) || typeof(T).IsAssignableFrom(typeof(IDisplayInfo));
  }

  public void Touch() {
  }
  [HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
    if (disposing)
    {
      try
      {
        this.Touch();
      }
      finally
      {
        // The finally block disposes the native handle even if Touch throws.
        this._cpiNGMediaObject.Dispose();
      }
    }
  }
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}
