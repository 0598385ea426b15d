/*
 * Builds thumbnail requests for one media item against the shared thumbnail cache. The item is
 * identified by either a GUID or a file name, fixed by whichever constructor ran. GetImage copies
 * the position, marks and size from the image parameters into a request, then turns the option
 * flags into a cache mode and a synchronous or asynchronous call.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;

internal class CMediaObjectImageSource : IImageSource
{
  private static ImageParameterUsageFlags[] _parameterUsages;
  private Guid _guid;
  private string _filename;
  private ICache _thumbnailCache;

  public CMediaObjectImageSource(string filename)
  {
    _filename = filename;
    // Exactly one identity is set per instance, and GetImage checks the GUID first.
    _guid = Guid.Empty;
  }

  public CMediaObjectImageSource(Guid mediaGuid)
  {
    _guid = mediaGuid;
    _filename = null;
  }

  public virtual ImageParameterUsageFlags[] SupportedParameterUsages
  {
    get
    {
      return _parameterUsages;
    }
  }

  /// <summary>
  /// The media's picture from the thumbnail cache: its file (for a GUID, the file of the asset
  /// database record) goes to the file generator at the asked position and marks; null when there
  /// is no file or no cache.
  /// </summary>
  public virtual ICacheRequest GetImage(ICacheDataTarget target, ImageParameters parameters, ThumbnailRequestOptions options, object state)
  {
    string filename = _guid != Guid.Empty ? DocumentManager.GetRecordFile(_guid) : _filename;
    // The cache is fetched lazily and kept; if it comes back null, the next call tries again.
    if (_thumbnailCache == null)
    {
      _thumbnailCache = Caches.ThumbnailCache;
    }
    if (string.IsNullOrEmpty(filename) || _thumbnailCache == null)
    {
      return null;
    }
    ThumbnailInfo_URI info = new ThumbnailInfo_URI();
    info._filename = filename;
    info._position = parameters.Position;
    info._markIn = parameters.MarkIn;
    info._markOut = parameters.MarkOut;
    info._DebugName = System.IO.Path.GetFileNameWithoutExtension(filename);
    // Width and height are truncated to int when the request properties are built.
    ThumbnailProperties reqProps = new ThumbnailProperties((int)parameters.Width, (int)parameters.Height, true, null, null, parameters.SquarePixels);
    // The SquarePixels option selects PreserveAspectRatio. For example, Asynchronous|SquarePixels
    // gives PreserveAspectRatio with an asynchronous request at Normal priority.
    CacheOptions cacheOptions = (options & ThumbnailRequestOptions.SquarePixels) == ThumbnailRequestOptions.SquarePixels ? CacheOptions.PreserveAspectRatio : CacheOptions.None;
    if ((options & ThumbnailRequestOptions.Asynchronous) == ThumbnailRequestOptions.Asynchronous)
    {
      // Priority and caller state apply only on the asynchronous path; the synchronous RequestData
      // call takes neither.
      CacheRequestPriority prio = (options & ThumbnailRequestOptions.HighPriority) == ThumbnailRequestOptions.HighPriority ? CacheRequestPriority.High : CacheRequestPriority.Normal;
      return _thumbnailCache.RequestDataAsync(info, target, reqProps, prio, cacheOptions, state);
    }
    return _thumbnailCache.RequestData(info, target, reqProps, cacheOptions);
  }
}
