/*
 * Thumbnail cache item that persists itself only through streams. Write(Stream) emits seven
 * fields, a byte count and the pixels in a fixed binary order, and Read(Stream) reads them back in
 * that same order. The file-path Read and Write always return false. Unmanaged pixel access goes
 * through a native DIB handle that the item owns and releases on Dispose.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;

internal class MyThumbnailCacheItem : ICacheItem, IDisposable
{
  private int _height;
  private int _width;
  private int _origHeight;
  private int _origWidth;
  private float _origAspect;
  private int _uBPP;
  private byte[] _bytes;
  private int _stride;
  private readonly DibHandle _pDib;
  public virtual bool IsPersistable
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      // An item counts as persistable unless its width is -1.
      return _width != -1;
    }
  }

  public virtual bool CanHandleStream
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      return true;
    }
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool Read(string inputFile, object requestProps)
  {
    return false;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool Write(string outputFile, object requestProps)
  {
    return false;
  }

  /// <summary>
  /// Reads what Write(Stream) wrote: the sizes, format and pixels; false when the stream ends early.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool Read(System.IO.Stream inputStream, object requestProps)
  {
    try
    {
      // The reader is not disposed, so the caller's stream stays open.
      System.IO.BinaryReader reader = new System.IO.BinaryReader(inputStream);
      // The field order must match Write exactly; any change breaks items that were stored
      // earlier.
      _height = reader.ReadInt32();
      _width = reader.ReadInt32();
      _origHeight = reader.ReadInt32();
      _origWidth = reader.ReadInt32();
      _origAspect = reader.ReadSingle();
      _uBPP = reader.ReadInt32();
      _stride = reader.ReadInt32();
      int count = reader.ReadInt32();
      // A negative count means no pixels, because Write stores -1 for null. For example, a count
      // of 1024 asks for 1024 bytes; if fewer arrive because the stream ended, the result is
      // false.
      _bytes = count < 0 ? null : reader.ReadBytes(count);
      return _bytes == null || _bytes.Length == count;
    }
    catch (System.IO.EndOfStreamException)
    {
      return false;
    }
  }

  /// <summary>
  /// Writes the sizes, format and pixels of the thumbnail (a count of -1 for no pixels).
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public virtual bool Write(System.IO.Stream outputStream, object requestProps)
  {
    // The writer is not disposed, so the stream stays open; Flush pushes out the buffered bytes.
    System.IO.BinaryWriter writer = new System.IO.BinaryWriter(outputStream);
    writer.Write(_height);
    writer.Write(_width);
    writer.Write(_origHeight);
    writer.Write(_origWidth);
    writer.Write(_origAspect);
    writer.Write(_uBPP);
    writer.Write(_stride);
    // A count of -1 marks null pixels, and Read turns it back into null.
    writer.Write(_bytes == null ? -1 : _bytes.Length);
    if (_bytes != null)
    {
      writer.Write(_bytes);
    }
    writer.Flush();
    return true;
  }

  public int Height
  {
    get
    {
      return _height;
    }
  }

  public int Width
  {
    get
    {
      return _width;
    }
  }

  public int OriginalHeight
  {
    get
    {
      return _origHeight;
    }
  }

  public int OriginalWidth
  {
    get
    {
      return _origWidth;
    }
  }

  public float OriginalAspect
  {
    get
    {
      return _origAspect;
    }
  }

  public int BPP
  {
    get
    {
      return _uBPP;
    }
  }

  public int Stride
  {
    get
    {
      return _stride;
    }
  }

  public byte[] Pixel
  {
    get
    {
      return _bytes;
    }
  }

  public unsafe IntPtr UnmanagedPixels
  {
    get
    {
      IntPtr pixels = new IntPtr((void*)NativeMethods.GetDibPixels((vfcore.CPTCDib*)_pDib));
      // KeepAlive keeps the item, and so its DIB handle, alive until the native call returns.
      GC.KeepAlive(this);
      return pixels;
    }
  }

  public unsafe int UnmanagedByteCount
  {
    get
    {
      // Asks the native DIB for its byte count; KeepAlive guards the item for the duration of the
      // call.
      int byteCount = (int)NativeMethods.GetDibByteCount(DibHandle.op_MemberSelection(_pDib));
      GC.KeepAlive(this);
      return byteCount;
    }
  }

  public void Invalidate()
  {
  }

  [HandleProcessCorruptedStateExceptions]
  protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
  {
    // Only the explicit Dispose path releases the DIB handle.
    if (disposing)
    {
      _pDib.Dispose();
    }
  }

  public void Dispose()
  {
    Dispose(true);
    GC.SuppressFinalize(this);
  }
}
