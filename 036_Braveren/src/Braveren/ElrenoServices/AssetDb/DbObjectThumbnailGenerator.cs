/*
 * Creates and serves cached thumbnails for FileCenterDbObject sources in the thumbnail cache.
 * CreateCacheKey maps each record to one cache slot. NeedUpdate decides whether the stored item is
 * stale. UpdateCacheData builds a new DbObjectThumbnailCacheItem through the published
 * IDbGuidToImageSource, and Deliver passes a stored item's pixels and layout to a target. An item
 * counts as stale when its ModificationTime differs from the record's, or when both its width and
 * height are smaller than the request.
 */
using System;

using Braveren.ElrenoServices;
using Braveren.ElrenoServices.AssetDb;
using Braveren.AppFramework;



namespace Braveren.ElrenoServices.AssetDb
{
    class DbObjectThumbnailGenerator : ICacheDataGenerator
    {
        ICache _cache;

        public DbObjectThumbnailGenerator()
        {
            _cache = Caches.ThumbnailCache;
        }

        #region ICacheDataGenerator Members

        /// <summary>
        /// One thumbnail item for each record.
        /// </summary>
        public CacheKey CreateCacheKey(object srcObject, object requestProps)
        {
            // The key is the generator type plus the 32-bit hash of the record Guid, so every
            // requested size for one record maps to the same item.
            return new CacheKey(GetType(), (srcObject as FileCenterDbObject).Record.Guid.GetHashCode());
        }

        /// <summary>
        /// Hands the item's pixels to the target, described by a ThumbnailBufferDescription.
        /// </summary>
        public bool Deliver(ICacheRequest request, object srcObject, object requestProps, ICacheItem cacheItem, ICacheDataTarget target)
        {
            DbObjectThumbnailCacheItem item = cacheItem as DbObjectThumbnailCacheItem;
            // An item with no pixel data, for example one whose image source returned nothing, is
            // not delivered.
            if (item == null || item.BufferSize == 0)
                return false;

            ThumbnailBufferDescription description = new ThumbnailBufferDescription();
            description.PixelWidth = item.Width;
            description.PixelHeight = item.Height;
            description.BitsPerPixel = item.BitsPerPixel;
            description.Stride = item.Stride;
            description.BufferSize = item.BufferSize;
            description.OriginalWidth = item.OriginalWidth;
            description.OriginalHeight = item.OriginalHeight;
            description.OriginalAspect = item.OriginalAspect;
            // Managed pixels are used first; the unmanaged pointer is passed only when there is no
            // managed array.
            if (item.ManagedPixels != null)
                return target.Create(request, item.ManagedPixels, description);
            return target.Create(request, item.UnmanagedPixels, description);
        }

        public ICacheItem CreateCacheItem()
        {
            return new DbObjectThumbnailCacheItem();
        }

        public bool NeedUpdate(object srcObject, object requestProps, ICacheItem cacheItem)
        {
            ThumbnailProperties reqProps = requestProps as ThumbnailProperties;

            // fail safe - if there is not thumb image
            if (cacheItem == null)
                return true;
            DbObjectThumbnailCacheItem thumbItem = cacheItem as DbObjectThumbnailCacheItem;
            DateTime recordModificationTime = (srcObject as FileCenterDbObject).Record.ModificationTime;
            if (thumbItem.ModificationTime != recordModificationTime)
                return true;

            // Both sides must be smaller: for an item of 128x96, a request of 160x120 forces a
            // rebuild, while a request of 100x200 does not, because the width is not smaller.
            if (( thumbItem.Width < reqProps.Width) && ( thumbItem.Height < reqProps.Height))
                return true;

            return false;
        }

        public void UpdateCacheData(object srcObject, object requestProps, ref ICacheItem cacheItem)
        {
            ThumbnailProperties reqProps = requestProps as ThumbnailProperties;

            if (cacheItem != null)
            {
                DbObjectThumbnailCacheItem thumbItem = cacheItem as DbObjectThumbnailCacheItem;

                DateTime recordModificationTime = (srcObject as FileCenterDbObject).Record.ModificationTime;
                // This is NeedUpdate's test reversed. When the item is still current, the ref is
                // set to null and the method returns without building anything.
                if ((thumbItem.ModificationTime == recordModificationTime) &&
                    !((thumbItem.Width < reqProps.Width) && (thumbItem.Height < reqProps.Height)))
                {
                    cacheItem = null;
                    return;
                }
            }

            FileCenterDbObject dbObject = srcObject as FileCenterDbObject;
            // If no image source service is published, cacheItem is left as it came in.
            IDbGuidToImageSource iImageSource = PublicInterface.Get<IDbGuidToImageSource>();
            if (iImageSource != null)
            {
                DbObjectThumbnailCacheItem item = new DbObjectThumbnailCacheItem(); 
                // The new item is handed to the caller before it is filled. If GetImageSource
                // returns null it stays empty with BufferSize 0, which Deliver and Write both
                // refuse.
                cacheItem = item;

                // The record's time is stamped first, so NeedUpdate will treat this item as
                // current from now on.
                item.ModificationTime = dbObject.Record.ModificationTime;

DebugLog.Traceln(6, 12, String.Format("DbObjectThumbnailGenerator::UpdateCacheData({0}, {1}x{2}, {3})", srcObject.GetHashCode(), reqProps.Width, reqProps.Height, dbObject.Record.DisplayName));
DebugLog.Traceln(6, 12, "   DbObjectThumbnailGenerator::UpdateCacheData(): call GetImageSource()");

                DbSubRecord subRecord = dbObject.Record as DbSubRecord;
                IImageSource imageSource;
                DbRecord superRecord = subRecord == null ? null : subRecord.SuperRecord;
                // A sub-record whose super record is not a DbFxRecord is looked up by the super
                // record's Guid plus its sub-ID path. Every other record, including a sub-record
                // of an FX record, is looked up by its own Guid.
                if ((subRecord != null) && (superRecord.GetType() != typeof(DbFxRecord)))
                {
                    Guid mediaGuid = superRecord.Guid;
                    int[] subIDPath = subRecord.SubIdPath;
                    imageSource = iImageSource.GetImageSource(mediaGuid, subIDPath);
                }
                else
                {
                    Guid mediaGuid = dbObject.Record.Guid;
                    imageSource = iImageSource.GetImageSource(mediaGuid);
                }

DebugLog.Traceln(6, 12, "   DbObjectThumbnailGenerator::UpdateCacheData(): return from GetImageSource()");
                // check if IImageSource is supported
                if (imageSource != null)
                {
                    ImageParameters imageParameters = new ImageParameters();
                    // The image is always fetched at this fixed size and scaled to the requested
                    // size by SetToScaledImage afterwards.
                    imageParameters.Width = 256;    // Default size for Thumbnail
                    imageParameters.Height = 256;   // Default size for Thumbnail

                    // consider thumbnail position 
                    if ( reqProps.Position.HasValue )
                    {
                        MTime pos = (MTime)reqProps.Position.Value;
                        imageParameters.Position = pos;
                    }


DebugLog.Traceln(6, 12, "   DbObjectThumbnailGenerator::UpdateCacheData(): call GetImage()");
                    // The cache item itself is the ICacheDataTarget that receives the image from
                    // the source.
                    imageSource.GetImage(item, imageParameters, ThumbnailRequestOptions.ExtendedIcon, null);
DebugLog.Traceln(6, 12, "   DbObjectThumbnailGenerator::UpdateCacheData(): return from GetImage()");

                    item.SetToScaledImage(reqProps.Width, reqProps.Height);
                }
            }
        }
        public void Shutdown()
        {
        }





        #endregion
    }
}
