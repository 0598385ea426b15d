using System;
using System.Windows.Media.Imaging;

using Braveren.AppFramework;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class CImageCropCacheTarget : ICacheDataTarget
    {
        WriteableBitmap _ResultImage = null;
        public CacheItemCreationHints CreationHints
        {
            get { return CacheItemCreationHints.None; }
        }

        public bool NotifyNewRequest(ICacheRequest request)
        {
            return true;
        }

        public bool Create(ICacheRequest request, IntPtr buffer, object bufferDesc)
        {
            ThumbnailBufferDescription tbd = bufferDesc as ThumbnailBufferDescription;
            if(tbd != null)
            {
                _ResultImage = new WriteableBitmap(tbd.PixelWidth,tbd.PixelHeight,96,96,System.Windows.Media.PixelFormats.Bgr32,null);
                _ResultImage.WritePixels(new System.Windows.Int32Rect(0,0,tbd.PixelWidth,tbd.PixelHeight),buffer, tbd.BufferSize,tbd.Stride);
                return true;
            }
            return false;
        }

        public bool Create(ICacheRequest request, byte[] buffer, object bufferDesc)
        {
            ThumbnailBufferDescription tbd = bufferDesc as ThumbnailBufferDescription;
            if (tbd != null)
            {
                _ResultImage = new WriteableBitmap(tbd.PixelWidth, tbd.PixelHeight, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                _ResultImage.WritePixels(new System.Windows.Int32Rect(0, 0, tbd.PixelWidth, tbd.PixelHeight), buffer, tbd.Stride, 0);//don't care about rest
                return true;
            }
            return false;
        }

        public WriteableBitmap ResultImage
        {
            get { return _ResultImage; }
        }
    }
}
