using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// A delay-loaded image whose picture comes through the thumbnail cache: with an IImageSource
    /// as SourceObject it asks for a thumbnail of ThumbnailWidth x ThumbnailHeight (0: the size it
    /// is shown at) asynchronously and shows the progress image until the pixels are delivered to
    /// it as the request's target. Also usable without being shown: hand it to GetImage and read
    /// BitmapSource once the request is complete.
    /// </summary>
    public class DelayLoadedMrThumbnail : DelayLoadedImage, ICacheDataTarget
    {
        private readonly object _lock = new object();
        private BitmapSource _bitmapSource;
        private ICacheRequest _request;
        private bool _failureTold;

        public uint ThumbnailWidth { get; set; }

        public uint ThumbnailHeight { get; set; }

        /// <summary>The last image delivered to this target (frozen), or null.</summary>
        public BitmapSource BitmapSource
        {
            get
            {
                lock (_lock)
                {
                    return _bitmapSource;
                }
            }
        }

        protected override ImageSource CreateImageSource(object imgSrc, DelayImageLoadOptions loadOptions, ImageSource delayLoadDefault)
        {
            IImageSource imageSource = imgSrc as IImageSource;
            if (imageSource == null)
            {
                return base.CreateImageSource(imgSrc, loadOptions, delayLoadDefault);
            }
            ImageParameters imgParam = new ImageParameters();
            imgParam.Width = ThumbnailWidth != 0 ? ThumbnailWidth : (uint)Math.Max(0.0, Math.Round(ActualContentWidth));
            imgParam.Height = ThumbnailHeight != 0 ? ThumbnailHeight : (uint)Math.Max(0.0, Math.Round(ActualContentHeight));
            ThumbnailRequestOptions requestOptions = ThumbnailRequestOptions.Asynchronous;
            SetImageParametersOverride(ref imgParam, ref requestOptions);
            lock (_lock)
            {
                _request = null;
                _bitmapSource = null;
                _failureTold = false;
            }
            ICacheRequest request = imageSource.GetImage(this, imgParam, requestOptions, null);
            lock (_lock)
            {
                _request = request;
                if (request != null && request.State == CacheRequestState.Complete && _bitmapSource != null)
                {
                    return _bitmapSource;
                }
            }
            if (request == null || request.State == CacheRequestState.Failed)
            {
                if (!_failureTold)
                {
                    OnThumbnailLoadFailed();
                }
                return LoadFailedImageSource;
            }
            return delayLoadDefault;
        }

        /// <summary>
        /// Lets a subclass fill in the request (position, index, size) and its options before it
        /// is sent; the base keeps them as they are.
        /// </summary>
        protected virtual void SetImageParametersOverride(ref ImageParameters imgParam, ref ThumbnailRequestOptions requestOptions)
        {
        }

        /// <summary>Shows the delivered image; called on the thread that delivered it.</summary>
        protected virtual void OnThumbnailLoaded(BitmapSource bitmapSource)
        {
            ShowImage(bitmapSource);
        }

        /// <summary>Shows the load-failed image.</summary>
        protected virtual void OnThumbnailLoadFailed()
        {
            ShowImage(null);
        }

        private void ShowImage(BitmapSource bitmapSource)
        {
            if (Dispatcher.CheckAccess())
            {
                Source = bitmapSource != null ? bitmapSource : LoadFailedImageSource;
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(delegate
                {
                    Source = bitmapSource != null ? bitmapSource : LoadFailedImageSource;
                }));
            }
        }

        #region ICacheDataTarget Members

        public CacheItemCreationHints CreationHints
        {
            get { return CacheItemCreationHints.None; }
        }

        public bool NotifyNewRequest(ICacheRequest request)
        {
            return true;
        }

        public bool Create(ICacheRequest request, byte[] buffer, object bufferDesc)
        {
            ThumbnailBufferDescription desc = bufferDesc as ThumbnailBufferDescription;
            if (buffer == null || !IsUsable(desc))
            {
                return Deliver(request, null);
            }
            return Deliver(request, BitmapSource.Create(desc.PixelWidth, desc.PixelHeight, 96, 96, FormatOf(desc), null, buffer, desc.Stride));
        }

        public bool Create(ICacheRequest request, IntPtr buffer, object bufferDesc)
        {
            ThumbnailBufferDescription desc = bufferDesc as ThumbnailBufferDescription;
            if (buffer == IntPtr.Zero || !IsUsable(desc))
            {
                return Deliver(request, null);
            }
            return Deliver(request, BitmapSource.Create(desc.PixelWidth, desc.PixelHeight, 96, 96, FormatOf(desc), null, buffer, desc.BufferSize, desc.Stride));
        }

        #endregion

        private static bool IsUsable(ThumbnailBufferDescription desc)
        {
            return desc != null && desc.PixelWidth > 0 && desc.PixelHeight > 0 && (desc.BitsPerPixel == 24 || desc.BitsPerPixel == 32);
        }

        private static PixelFormat FormatOf(ThumbnailBufferDescription desc)
        {
            return desc.BitsPerPixel == 24 ? PixelFormats.Bgr24 : PixelFormats.Bgr32;
        }

        /// <summary>
        /// Keeps the image of the latest request (a late delivery of an earlier one is dropped) and
        /// tells the subclass; null tells of a failed load.
        /// </summary>
        private bool Deliver(ICacheRequest request, BitmapSource bitmapSource)
        {
            if (bitmapSource != null)
            {
                bitmapSource.Freeze();
            }
            lock (_lock)
            {
                if (_request != null && request != null && request != _request)
                {
                    return false;
                }
                _bitmapSource = bitmapSource;
                _failureTold = bitmapSource == null;
            }
            if (bitmapSource == null)
            {
                OnThumbnailLoadFailed();
                return false;
            }
            OnThumbnailLoaded(bitmapSource);
            return true;
        }
    }
}
