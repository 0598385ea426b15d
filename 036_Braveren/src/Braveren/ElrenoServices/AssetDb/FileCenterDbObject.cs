/*
 * Wraps one DbRecord as an IDbObject so thumbnails for it can be requested from the thumbnail
 * cache. GetImage turns ThumbnailRequestOptions and ImageParameters into cache options and
 * ThumbnailProperties, then issues a synchronous or asynchronous request with this object as the
 * source; DbObjectThumbnailGenerator later reads the record through Record. MediaObject looks up
 * the media object for file records through IMediaManager and feeds SupportedParameterUsages.
 * Refresh replaces the record with a newer copy that has the same Guid.
 */
using System;

using Braveren.ElrenoServices;
using Braveren.ElrenoServices.AssetDb;
using Braveren.AppFramework;

namespace Braveren.ElrenoServices.AssetDb
{
    class FileCenterDbObject : IDbObject
    {
        DbRecord _record;
        IMediaObject _mediaObject;
        /// <summary>
        /// Shared by all instances, with 0 meaning not looked up yet. Each new object tries again
        /// until the registry is published and returns a nonzero id.
        /// </summary>
        static uint msg_audioTypeID = 0;  // Cache the local Type IDs, Don't Use
                                          // until after initializtion

        public FileCenterDbObject(FileCenterAssetDb db, DbRecord record)
        {
            _record = record;

            if (msg_audioTypeID == 0)
            {
                IAssetTypeRegistry registry = PublicInterface.Get<IAssetTypeRegistry>();
                if (registry != null)
                    msg_audioTypeID = registry.GetTypeIdByName("Audio");
            }
        }

        public DbRecord Record
        {
            get { return _record; }
        }

        public ImageParameterUsageFlags[] SupportedParameterUsages
        {
            get 
            {
                if (MediaObject != null)
                {
                    IImageSource imageSource = MediaObject.As<IImageSource>();
                    if (imageSource != null)
                        return imageSource.SupportedParameterUsages;
                }

                // An empty array, never null, when there is no media object or it is not an image
                // source.
                return new ImageParameterUsageFlags[0];
            }
        }
 

        public ICacheRequest GetImage(ICacheDataTarget target, ImageParameters parameters, ThumbnailRequestOptions options, object state)
        {
            CacheOptions cacheoptions = CacheOptions.None;
            // The checks run in order: SquarePixels wins over SquareScalePixels. Without either,
            // ExtendedIcon gives None and its absence gives NoImage.
            if( ( options & ThumbnailRequestOptions.SquarePixels ) == ThumbnailRequestOptions.SquarePixels )
            {
                cacheoptions = CacheOptions.PreserveAspectRatio;
            }
            else if ( ( options & ThumbnailRequestOptions.SquareScalePixels ) == ThumbnailRequestOptions.SquareScalePixels )
            {
                cacheoptions = CacheOptions.SquareScale;
            }
            else
            {
                cacheoptions = ((options & ThumbnailRequestOptions.ExtendedIcon) == ThumbnailRequestOptions.ExtendedIcon) ? CacheOptions.None : CacheOptions.NoImage;
            }

            if( ( options & ThumbnailRequestOptions.NoAspectCorrection) == ThumbnailRequestOptions.NoAspectCorrection)
            {
                // Both additions are arithmetic on the enum value, so they add up when both aspect
                // options are set.
                cacheoptions += 4;
            }
            if( ( options & ThumbnailRequestOptions.NoAspectCorrectionIncreasingHeight) == ThumbnailRequestOptions.NoAspectCorrectionIncreasingHeight)
            {
                cacheoptions += 8;
            }

            // A mark stays null unless the parameters have that mark assigned.
            double? markIn = null;
            double? markOut = null;
            if (parameters.MarkIn.IsAssigned)
                markIn = (double)parameters.MarkIn;
            if (parameters.MarkOut.IsAssigned)
                markOut = (double)parameters.MarkOut;

            // Asynchronous makes the request asynchronous; HighPriority raises it to high
            // priority only in that case.
            if ((options & ThumbnailRequestOptions.Asynchronous) == ThumbnailRequestOptions.Asynchronous)
            {
                // Priority is used only on this asynchronous path; HighPriority has no effect on a
                // synchronous request.
                CacheRequestPriority prio = CacheRequestPriority.Normal;
                if( ( options & ThumbnailRequestOptions.HighPriority ) == ThumbnailRequestOptions.HighPriority )
                {
                    prio = CacheRequestPriority.High;
                }

                ThumbnailProperties reqProps = new ThumbnailProperties((int)parameters.Width, (int)parameters.Height, true, markIn, markOut, parameters.SquarePixels );
                reqProps.Position = (double)parameters.Position;
                // The asynchronous call returns the request at once, while the synchronous one
                // below runs the request through the cache before returning.
                return Braveren.AppFramework.Caches.ThumbnailCache.RequestDataAsync(this, target, reqProps, prio, cacheoptions, state);
            }
            else
            {
                ThumbnailProperties reqProps = new ThumbnailProperties((int)parameters.Width, (int)parameters.Height, true, markIn, markOut, parameters.SquarePixels);
                reqProps.Position = (double)parameters.Position;
                // synchronous call
                return Braveren.AppFramework.Caches.ThumbnailCache.RequestData(this, target, reqProps, cacheoptions);
            }
        }
        public void Refresh(DbRecord record)
        {
            // A record with a different Guid is ignored, so the object keeps pointing at the same
            // asset.
            if (record.Guid == _record.Guid)
            {
                _record = record;
                // The media object is reset to null along with the record; MediaObject also looks
                // it up again on each access for file records.
                _mediaObject = null;
            }
        }
        private IMediaObject MediaObject
        {
            get
            {
                DbRecord record = _record;
                DbFileRecord file = record as DbFileRecord;

                // For a file record the Persistent source is tried first and CFastPersistent only
                // when that returns null. Any exception is swallowed and leaves _mediaObject as it
                // was.
                if (file != null)
                {
                    try
                    {
                        IMediaManager mediaManager = PublicInterface.Get<IMediaManager>();
                        if (mediaManager != null)
                        {
                            // first check persistant source
                            _mediaObject = mediaManager.GetMediaObject(file.Guid, SourceCategories.Persistent);
                            // if Source Category == Persistent returned nothing, check CFAST Source Category
                            if (_mediaObject == null)
                            {
                                _mediaObject = mediaManager.GetMediaObject(file.Guid, SourceCategories.CFastPersistent);
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    DbFxRecord fx = record as DbFxRecord;
                    try
                    {
                        Guid uiGuid = fx.UIGuid;
                        Guid vfxGuid = fx.EffectGuid;
                        Guid engineGuid = fx.EngineGuid;
                        OperatorId vId = new OperatorId(engineGuid, vfxGuid, uiGuid);
                        _mediaObject = null;
                    }
                    catch (Exception)
                    {
                    }
                }

                return _mediaObject;
            }
        }
    }
}
