using System;
using System.Drawing;
using Braveren.TaltaNia;
using System.IO;
using System.Drawing.Imaging;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Import.ThumbnailGenerator.Wpd
{
  /// <summary>
  /// This class is used internally by the ThumbnailCache to put a thumbnail in the .Net cache. 
  /// </summary>
  public class WpdThumbnailImage
  {
    #region private members

    private Bitmap _bitmap = null;
    private Size _origSize;

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor, called when reading from an input stream.
    /// </summary>
    /// <param name="stream">Input stream.</param>
    /// <param name="thumbProps">Thumbnail quality properties.</param>
    public WpdThumbnailImage( Stream stream, ThumbnailProperties thumbProps )
    {
      // Decoding throws if the stream does not hold a valid image, so the cache item's Read does
      // not return false for bad data.
      Bitmap bmap = new Bitmap( stream );
      CreateThumbnail( bmap, thumbProps );
    }

    #endregion
    #region public accessors

    /// <summary>
    /// Saved as PNG so the cached copy is lossless and Read can decode it again through the stream
    /// constructor.
    /// </summary>
    public bool Write( Stream outputStream )
    {
      if ( _bitmap == null ) return false;

      try
      {
        _bitmap.Save( outputStream, ImageFormat.Png );
      }
      catch ( System.Exception )
      {
        return false;
      }
      return true;
    }

    #endregion

    #region private members

    private void CreateThumbnail( Bitmap bmap, ThumbnailProperties thumbProps )
    {
      _origSize = new Size( bmap.Width, bmap.Height );
      // A bitmap with zero height gives an infinite or NaN ratio, and the sizes below become
      // meaningless.
      double inpAspectRatio = ( (double)bmap.Width / (double)bmap.Height );
      int w, h;

      // Fits the image inside the requested box: for a 400x300 source into 225x175, 175*1.333 =
      // 233 exceeds 225, so width is capped at 225 and height becomes 168.
      if ( (float)thumbProps.Height * inpAspectRatio > (float)thumbProps.Width )
      {
        w = thumbProps.Width;
        h = (int)( w / inpAspectRatio );
      }
      else
      {
        h = thumbProps.Height;
        w = (int)( h * inpAspectRatio );
      }

      // Scale it if need to, otherwise just use the image.
      if ( bmap.Width != w || bmap.Height != h )
      {
        _bitmap = new Bitmap( bmap, new Size( w, h ) );
        bmap.Dispose();
      }
      else
      {
        // Reuses the decoded bitmap when it already has the target size, so no scaled copy is
        // made.
        _bitmap = bmap;
      }
    }

    #endregion
    #region IThumbnailImage Members

    public Bitmap Bitmap
    {
      get { return _bitmap; }
    }

    public Size OriginalSize
    {
      get { return _origSize; }
    }

    #endregion

    #region Constructors
    /// <summary>
    /// Create a thumbnail image directly.
    /// </summary>
    public WpdThumbnailImage( Image img )
    {
      _bitmap = new Bitmap( img );
    }
    #endregion
  }
}
