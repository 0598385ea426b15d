using Braveren.AppFramework;
using PSys = Braveren.TaltaNia.AssetDb;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using Braveren.TaltaNia;
using BitmapData = System.Drawing.Imaging.BitmapData;

namespace Braveren.RenroTia.EditorComponents.Import.ThumbnailGenerator.Wpd
{
  /// <summary>
  /// Defines an item that can be put in the .Net cache.  These are stored on the LL as opposed to the WCF version
  /// that is used by the GUI.
  /// </summary>
  public class WpdThumbnailCacheItem : ICacheItem
  {
    private WpdThumbnailImage _cachedImage;
    private object _lockObj = new object();

    #region properties

    public WpdThumbnailImage CachedImage { get { return _cachedImage; } }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor, called when we're reading from a MemoryStream.
    /// </summary>
    public WpdThumbnailCacheItem()
    {
    }

    #endregion

    #region ICacheItem Members

    public bool IsPersistable
    {
      get { return true; }
    }

    public bool CanHandleStream
    {
      get { return true; }
    }

    /// <summary>
    /// File-based reads are not supported; the cache must use the stream overload, which
    /// CanHandleStream advertises.
    /// </summary>
    public bool Read( string inputFile, object requestProps )
    {
      return false;
    }

    /// <summary>
    /// Fails when the decoded thumbnail has no bitmap, leaving any previously cached image in
    /// place.
    /// </summary>
    public bool Read( Stream inputStream, object requestProps )
    {
      ThumbnailProperties tp = requestProps as ThumbnailProperties;
      WpdThumbnailImage thumbImage = new WpdThumbnailImage( inputStream, tp );
      if ( thumbImage.Bitmap == null )
      {
        return false;
      }

      _cachedImage = thumbImage;
      return true;
    }

    /// <summary>
    /// File-based writes are not supported; persistence goes through the stream overload only.
    /// </summary>
    public bool Write( string outputFile, object requestProps )
    {
      return false;
    }

    /// <summary>
    /// Returns false when nothing has been read yet, so an empty item is never persisted.
    /// </summary>
    public bool Write( Stream outputStream, object requestProps )
    {
      bool bRet = false;
      if ( _cachedImage != null )
      {
        bRet = _cachedImage.Write( outputStream );
      }
      return bRet;
    }

    public bool CreateTarget( ICacheRequest request, ICacheDataTarget target )
    {
      bool bRet = false;
      // Nothing is delivered when the item holds no image, and the target is not called.
      if ( CachedImage == null || CachedImage.Bitmap == null )
        return false;

      // Thumbnail is a System.Drawing.Bitmap and System.Drawing types are not thread safe.
      Bitmap thumbBitmap = CachedImage.Bitmap;

      // I don't think the GalrozaThumbnailCache is re-entrant..
      // It keeps track of thumbRequest and calls thumbTarget in different threads..?
      lock ( thumbBitmap )
      {
        // Get bits from Thumbnail bitmap object
        Rectangle rect = new Rectangle( 0, 0, thumbBitmap.Width, thumbBitmap.Height );

        // The bits stay locked until target.Create returns, so the target must copy from Scan0
        // before returning rather than keep the pointer.
        BitmapData bitmapData = thumbBitmap.LockBits( rect, ImageLockMode.ReadOnly, thumbBitmap.PixelFormat );

        // pixel format -------------------------------------------------------
        int bitsPerPixel = Image.GetPixelFormatSize( thumbBitmap.PixelFormat );

        ThumbnailBufferDescription bufferDescription = new ThumbnailBufferDescription();
        // width
        bufferDescription.PixelWidth = thumbBitmap.Width;

        // height
        bufferDescription.PixelHeight = thumbBitmap.Height;

        // bits per pixel
        bufferDescription.BitsPerPixel = bitsPerPixel;

        // stride
        bufferDescription.Stride = bitmapData.Stride;

        // buffer size
        bufferDescription.BufferSize = bitmapData.Stride * bitmapData.Height;

        // original width / height
        bufferDescription.OriginalWidth = CachedImage.OriginalSize.Width;
        bufferDescription.OriginalHeight = CachedImage.OriginalSize.Height;

        bRet = target.Create( request, bitmapData.Scan0, bufferDescription );

        // If target.Create throws, this unlock is skipped and the bitmap stays locked.
        thumbBitmap.UnlockBits( bitmapData );
      }
      return bRet;
    }
    #endregion
  }
}
