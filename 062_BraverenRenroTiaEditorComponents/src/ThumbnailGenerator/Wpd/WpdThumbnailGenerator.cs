using Braveren.AppFramework;
using System;

namespace Braveren.RenroTia.EditorComponents.Import.ThumbnailGenerator.Wpd
{
  /// <summary>
  /// Deals with creating the thumbnail cache items from the ThumbnailSource, 
  /// delivering them to the cache handler and checking for cache item validity.
  /// </summary>
  public class WpdThumbnailGenerator : ICacheDataGenerator
  {
    /// <summary>
    /// Constructor
    /// </summary>
    public WpdThumbnailGenerator()
    {
    }

    #region ICacheDataGenerator Members

    public CacheKey CreateCacheKey( Object srcObject, Object requestProps )
    {
      // The key depends only on the source identifier, not on requestProps, so different requested
      // sizes share one cache entry; NeedUpdate handles size changes.
      return ( srcObject as WpdThumbnailSource ).CacheKey;
    }

    public ICacheItem CreateCacheItem()
    {
      return new WpdThumbnailCacheItem();
    }

    public bool Deliver( ICacheRequest request, Object srcObject, Object requestProps, ICacheItem cacheItem, ICacheDataTarget targetThumbnail )
    {
      // Assumes the cache only hands back items created by CreateCacheItem; any other item type
      // causes a NullReferenceException here.
      return ( cacheItem as WpdThumbnailCacheItem ).CreateTarget( request, targetThumbnail );
    }

    /// <summary>
    /// Used to determine if cache item has expired and hence needs to be update.  No review request, no update needed.
    /// </summary>
    public bool NeedUpdate( Object srcObject, Object requestProps, ICacheItem cacheItem )
    {
      // A missing item always needs an update.
      bool ret = true;
      if ( cacheItem != null )
      {
        ThumbnailProperties thumbProps = requestProps as ThumbnailProperties;
        WpdThumbnailCacheItem itm = cacheItem as WpdThumbnailCacheItem;
        // Just check if dimentions of thumbnail are same, then don't need update.
        if ( itm.CachedImage != null && itm.CachedImage.Bitmap != null &&
             itm.CachedImage.Bitmap.Width == thumbProps.Width && itm.CachedImage.Bitmap.Height == thumbProps.Height )
          ret = false;
      }
      return ret;
    }

    public void UpdateCacheData( Object srcObject, Object requestProps, ref ICacheItem cacheItem )
    {
      WpdThumbnailSource wpdThumbnailSource = srcObject as WpdThumbnailSource;

      if ( wpdThumbnailSource != null )
      {
        // A fresh item replaces the old one even if the read below fails, leaving an item with no
        // image.
        cacheItem = new WpdThumbnailCacheItem();
        // Thumbnail bytes are fetched from the device on every update, which may be slow over the
        // WPD connection.
        var stream = wpdThumbnailSource.Device.GetThumbnailData( wpdThumbnailSource.Identifier );

        cacheItem.Read(stream, requestProps);
      }
    }

    public void Shutdown()
    {
    }

    #endregion
  }
}
