using System;
using System.Threading;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using static Braveren.AppFramework.Caches;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Small helper class that manages a worker thread that preloads the thumbnails into the cache
    /// this boosts performance in various scenarios, for example when doing record or when the user is already
    /// working in the lib with both the MLC and FSML.
    /// </summary>
    internal class ThumbnailPreloader
    {
        /// <summary>
        /// Starts the worker on the first call or after Shutdown, otherwise only wakes it. The
        /// model is taken only when the thread is created. oneShot is read at the end of each pass.
        /// </summary>
        public void Restart(IMediaLibraryModel model, bool oneShot)
        {
            _oneShotMode = oneShot;

            if (_thumbPreloadThread == null)
            {
                _dummyThumbnail = new DummyThumbnail();
                _thumbnailPreloadThreadActive = true;
                _thumbPreloadThread = new Thread(ThumbPreloadThreadStart);
                _thumbPreloadThread.Priority = ThreadPriority.BelowNormal;
                _thumbPreloadThread.IsBackground = true;
                _thumbPreloadThread.Name = "ThumbnailPreloader";
                _thumbPreloadThread.SetApartmentState(ApartmentState.STA);
                _thumbPreloadThread.Start(model);
            }
            // When a pass is running, this signal makes it abandon the pass and start over.
            _preloadThreadWakeupEvent.Set();
        }

        /// <summary>
        /// This does not wait for the thread. The worker sees the cleared flag at its next check.
        /// Clearing the field lets the next Restart create a new thread.
        /// </summary>
        public void Shutdown()
        {
            _thumbnailPreloadThreadActive = false;
            _preloadThreadWakeupEvent.Set();

            // Let's say that a "shutdown" is just a "stop". We'll let somebody call "restart" later to get
            // another preload.
            _thumbPreloadThread = null;
        }

        #region Private methods

        private void ThumbPreloadThreadStart(object threadParam)
        {
            Dbg.Traceln("Entering ThumbPreloadThreadStart()");

            IMediaLibraryModel model = threadParam as IMediaLibraryModel;

            bool forceRestart = false;
            while (true)
            {
                // The wakeup was already consumed by the check inside the loop, so waiting here
                // would block until the next Set.
                if (forceRestart)
                {
                    Dbg.Traceln("ThumbPreloadThreadStart(): Forced restart");
                    forceRestart = false;
                }
                else
                {
                    Dbg.Traceln("ThumbPreloadThreadStart(): Waiting...");
                    _preloadThreadWakeupEvent.WaitOne();
                }

                if (_thumbnailPreloadThreadActive == false)
                {
                    Dbg.Traceln("Exiting ThumbPreloadThreadStart()");
                    return;
                }

                // Start preloading only when there's some idle time
                do
                {
                    // Polls once a second until the cache is idle, so every pass waits at least
                    // one second. A shutdown is noticed within about a second.
                    Thread.Sleep(1000);
                    if (_thumbnailPreloadThreadActive == false)
                    {
                        Dbg.Traceln("Exiting ThumbPreloadThreadStart()");
                        return;
                    }
                }
                while (ThumbnailCache.IsIdle == false);

                // Drops wakeups that arrived during the idle wait, so only signals raised while
                // loading restart the pass.
                _preloadThreadWakeupEvent.Reset();

                // There's no point in preloading more thumbnails than we can keep
                // in the memory cache at a time
                int thumbCnt = Math.Min(ThumbnailCache.MemCacheKeepRequestsCount, model.AssetRecordView.Count);
                Dbg.Traceln("ThumbPreloadThreadStart(): Start preloading for " + thumbCnt + " assets");

                int loadedCnt = 0;
                List<uint> idList;
                try
                {
                    // The loop runs on a snapshot. If copying throws, the pass is retried at once
                    // without waiting.
                    idList = new List<uint>(model.AssetRecordView);
                }
                catch (Exception)
                { // collection changed exception (or similar)
                    forceRestart = true;
                    continue;
                }

                foreach (uint id in idList)
                {
                    IDbObject item = model.GetDbObject(id);
                    if (item == null)
                    {
                        continue;
                    }

                    // Don't preload thumbnails for offline or deleted items
                    if ((item.Record.StatusFlags & (DbRecordStatusFlags)0x3280) != 0 && !(item.Record is DbFxRecord))
                    {
                        continue;
                    }

                    ImageParameters parms = new ImageParameters();
                    // The request is square, at the current item display size.
                    parms.Width = (uint)model.ItemDisplaySize;
                    parms.Height = (uint)model.ItemDisplaySize;
                    ThumbnailRequestOptions opts = 0;


                    // fix TK749: MediaFile has poster frame time, the time should be used if full video thumbnails are requested
                    if ((item != null) && (item.Record != null) && (item.Record.ThumbnailTime != MTime.Unassigned) && item.Record.AssetType != AssetDbHelper.GetTypeId(TitleEditorAssetTypes.TitleLook))
                    {
                        DbFileRecord fileRecord = item.Record as DbFileRecord;
                        if (fileRecord != null)
                        {
                            IMediaManager mediaManager = PublicInterface.Get<IMediaManager>();
                            SourceCategories sourceCategory = mediaManager.QueryFilename(fileRecord.FullPath);
                            if (sourceCategory == SourceCategories.Video)
                            {
                                parms.Position = (MTime)item.Record.ThumbnailTime;
                            }
                        }
                    }


                    // Failures are skipped and not counted toward thumbCnt.
                    try
                    {
                        ((IImageSource)item).GetImage(_dummyThumbnail, parms, opts, null);
                        ++loadedCnt;
                    }
                    catch (Exception)
                    { }

                    // This check does not block. It consumes the signal, so the restart skips the
                    // wait and begins a new snapshot.
                    if (_preloadThreadWakeupEvent.WaitOne(0, false))
                    {
                        forceRestart = true;
                        break;
                    }

                    // We've got all we need
                    if (loadedCnt >= thumbCnt)
                    {
                        break;
                    }
                }

                Dbg.Traceln("ThumbPreloadThreadStart(): Preloaded " + loadedCnt + " thumbnails");

                // Shutdown sets the event, so the next WaitOne returns at once and the cleared
                // flag ends the thread.
                if (_oneShotMode)
                { Shutdown(); }
            }
        }
        #endregion
        #region Variables
        private Thread _thumbPreloadThread;
        private bool _thumbnailPreloadThreadActive;
        private AutoResetEvent _preloadThreadWakeupEvent = new AutoResetEvent(false);
        private DummyThumbnail _dummyThumbnail;   // ICacheDataTarget required for IImageSource.GetImage
        private bool _oneShotMode;

        #endregion
    }

    /// <summary>
    /// Helper class for preloading thumbnails into the cache (ICacheDataTarget object doesn't actually create a thumbnail)
    /// </summary>
    internal class DummyThumbnail : ICacheDataTarget
    {
        /// <summary>
        /// Accepts every request and discards the pixels, so GetImage only fills the cache.
        /// </summary>
        public CacheItemCreationHints CreationHints
        {
            get { return CacheItemCreationHints.None; }
        }

        public bool NotifyNewRequest(ICacheRequest request)
        {
            return true;
        }

        public bool Create(ICacheRequest request, byte[] pixels, object bufferDesc)
        {
            return true;
        }

        public bool Create(ICacheRequest request, IntPtr pixels, object bufferDesc)
        {
            return true;
        }
    }
}
