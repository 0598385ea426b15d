using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An image whose picture is made from SourceObject after the current work of the dispatcher
    /// (so the element's size is known); LoadProgressImageSource stands while a load runs and
    /// LoadFailedImageSource where one failed. Setting SourceObject or calling Reload loads anew;
    /// several triggers before the load ran give one load.
    /// </summary>
    public class DelayLoadedImage : Image
    {
        public static readonly DependencyProperty SourceObjectProperty = DependencyProperty.Register(
            "SourceObject", typeof(object), typeof(DelayLoadedImage), new FrameworkPropertyMetadata(null, OnSourceObjectChanged));

        public static readonly DependencyProperty LoadProgressImageSourceProperty = DependencyProperty.Register(
            "LoadProgressImageSource", typeof(ImageSource), typeof(DelayLoadedImage), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty LoadFailedImageSourceProperty = DependencyProperty.Register(
            "LoadFailedImageSource", typeof(ImageSource), typeof(DelayLoadedImage), new FrameworkPropertyMetadata(null));

        private bool _loadPending;

        /// <summary>Raised when the shown image or the size it is shown at changes.</summary>
        public event EventHandler ContentChanged;

        public object SourceObject
        {
            get { return GetValue(SourceObjectProperty); }
            set { SetValue(SourceObjectProperty, value); }
        }

        public ImageSource LoadProgressImageSource
        {
            get { return (ImageSource)GetValue(LoadProgressImageSourceProperty); }
            set { SetValue(LoadProgressImageSourceProperty, value); }
        }

        public ImageSource LoadFailedImageSource
        {
            get { return (ImageSource)GetValue(LoadFailedImageSourceProperty); }
            set { SetValue(LoadFailedImageSourceProperty, value); }
        }

        /// <summary>The size the image is shown at.</summary>
        public double ActualContentWidth
        {
            get { return ActualWidth; }
        }

        public double ActualContentHeight
        {
            get { return ActualHeight; }
        }

        /// <summary>
        /// Makes the image anew from SourceObject once the dispatcher has done its current work.
        /// </summary>
        public void Reload()
        {
            if (_loadPending)
            {
                return;
            }
            _loadPending = true;
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(Load));
        }

        private void Load()
        {
            _loadPending = false;
            Source = CreateImageSource(SourceObject, DelayImageLoadOptions.None, LoadProgressImageSource);
        }

        /// <summary>
        /// The image to show for imgSrc: an ImageSource itself, a Uri or path as a bitmap, anything
        /// else none. A subclass that delivers its image later returns delayLoadDefault meanwhile.
        /// </summary>
        protected virtual ImageSource CreateImageSource(object imgSrc, DelayImageLoadOptions loadOptions, ImageSource delayLoadDefault)
        {
            if (imgSrc is ImageSource)
            {
                return (ImageSource)imgSrc;
            }
            Uri uri = imgSrc as Uri;
            if (uri == null && imgSrc is string)
            {
                uri = new Uri((string)imgSrc, UriKind.RelativeOrAbsolute);
            }
            if (uri == null)
            {
                return null;
            }
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = uri;
                bitmap.EndInit();
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception)
            {
                return LoadFailedImageSource;
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == SourceProperty)
            {
                OnContentChanged();
            }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            OnContentChanged();
        }

        protected virtual void OnContentChanged()
        {
            EventHandler handler = ContentChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static void OnSourceObjectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DelayLoadedImage)d).Reload();
        }
    }
}
