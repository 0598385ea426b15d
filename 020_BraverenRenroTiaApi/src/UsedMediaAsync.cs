using System;
using System.Threading;
using System.Windows.Threading;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Gathers the media a document uses off the UI thread and hands them to the library, which
    /// marks its used items.
    /// </summary>
    public static class UsedMediaAsync
    {
        /// <summary>
        /// The document is read under documentCS, the lock its editor holds while it swaps the
        /// document; the library is told on the UI thread, then refreshed (when given) with the
        /// media gathered. A delay (milliseconds) lets a burst of changes settle first.
        /// </summary>
        public static void RefreshUsedMediaAsync(IDocument document, IRichLibraryModel browserModel, Dispatcher uiDispatcher, object documentCS,
            Action<IMediaContainer> refreshed = null, int delay = 0)
        {
            if (document == null || uiDispatcher == null)
            {
                return;
            }
            ThreadPool.QueueUserWorkItem(delegate
            {
                if (delay > 0)
                {
                    Thread.Sleep(delay);
                }
                IMediaContainer usedMedia;
                lock (documentCS ?? document)
                {
                    usedMedia = document.GetUsedMedia();
                }
                uiDispatcher.BeginInvoke(new Action(delegate
                {
                    if (browserModel != null && browserModel.LibraryModel != null)
                    {
                        browserModel.LibraryModel.RefreshUsedMedia(usedMedia);
                    }
                    if (refreshed != null)
                    {
                        refreshed(usedMedia);
                    }
                }));
            });
        }
    }
}
