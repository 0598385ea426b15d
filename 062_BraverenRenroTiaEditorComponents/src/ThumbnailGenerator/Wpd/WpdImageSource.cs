using Braveren.AppFramework;
using Braveren.TaltaNia;
using System;

namespace Braveren.RenroTia.EditorComponents.Import.ThumbnailGenerator.Wpd
{
  /// <summary>
  /// Provides access to thumbnails for from a WPD device. Use GetImage() in order
  /// to obtain <see cref="T:System.Drawing.Image"/> objects for a particular file.
  /// </summary>
  public class WpdImageSource : IImageSource
  {
    #region private members 

    private WpdThumbnailSource _thumbnailSource;
    private CacheOptions _cacheOptions;
    private ThumbnailProperties _thumbnailProperties;
    private ICache _thumbnailCache;
    private ImageParameterUsageFlags[] _parameterUsages;

    #endregion
    #region IImageSource Members

    /// <summary>
    /// Retrieve an asynchronous request for an image bound to given parameters.
    /// </summary>
    /// <param name="target">Target will receive the ThumbnailImage when it is retrieved from cache or is generated.</param>
    /// <param name="parameters">
    /// Can be null for default values. Note that we will only evaluate the properties that have a relevant bit set in the flags property. For example:
    /// If we have an image parameters with width 225 and height 175 and the flags are set to: ImageParameterUsageFlags.WidthIsMax | ImageParameterUsageFlags.HeightIsMax. 
    /// The return image will be no bigger than 225x175 but could be smaller (to maintain aspect ratio).
    /// </param>
    /// <param name="options">Can be null for default values</param>
    /// <param name="state">An object that gets passed to target when interactions occurs. Use this to keep track of whatever need you will.</param>
    public ICacheRequest GetImage( ICacheDataTarget target, ImageParameters parameters, ThumbnailRequestOptions options, Object state )
    {
      // Only the stored thumbnail source, properties and cache options are passed on; the
      // parameters and options arguments are not read here, so every caller gets the same size and
      // priority regardless of what it asks for.
      return _thumbnailCache.RequestDataAsync((Object)_thumbnailSource, target, (Object)_thumbnailProperties, CacheRequestPriority.High, _cacheOptions, state );
    }
    /// <summary>
    /// Returns the stored array itself, so a caller that writes into it changes what every later
    /// caller sees.
    /// </summary>
    public ImageParameterUsageFlags[] SupportedParameterUsages
    {
      get
      {
        return _parameterUsages;
      }
    }
    #endregion
  }
}
