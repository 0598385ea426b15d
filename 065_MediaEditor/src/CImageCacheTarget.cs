/*
 * Turns the pixel data handed over by a cache request into a WriteableBitmap, which callers then
 * read through ResultImage. Both Create overloads act only when the description is a
 * ThumbnailBufferDescription. For any other description they return false and leave the previous
 * image in place. The bitmap is sized from the description and built as Bgr32 at 96 DPI.
 * NotifyNewRequest accepts every request.
 */
using System;
using System.Windows.Media.Imaging;
using Braveren.AppFramework;

namespace MediaEditor
{
    public class CImageCacheTarget : ICacheDataTarget
    {
        /// <summary>
        /// Stays null until a Create call succeeds, and each successful call replaces it with a new
        /// bitmap.
        /// </summary>
        private WriteableBitmap _ResultImage = null;

        #region Class ICacheDataTarget Methods

        public CacheItemCreationHints CreationHints { get { return CacheItemCreationHints.None; } }

        public bool    NotifyNewRequest(ICacheRequest request)
        {
            return true;
        }

        public bool    Create(ICacheRequest request, IntPtr buffer, Object bufferDesc)
        {
            if (bufferDesc is ThumbnailBufferDescription)
            {
                ThumbnailBufferDescription desc = bufferDesc as ThumbnailBufferDescription;
                _ResultImage = new WriteableBitmap(	desc.PixelWidth, desc.PixelHeight,
                                                    96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                // For the pointer overload, BufferSize tells WritePixels how many bytes it may
                // read from the unmanaged memory, and Stride gives the bytes per row.
                _ResultImage.WritePixels(new System.Windows.Int32Rect(0,0, desc.PixelWidth, desc.PixelHeight),
                                            buffer, desc.BufferSize, desc.Stride);
                return true;
            }
            return false;
        }

        public bool    Create(ICacheRequest request, byte[] buffer, Object bufferDesc)
        {
            if (bufferDesc is ThumbnailBufferDescription)
            {
                ThumbnailBufferDescription desc = bufferDesc as ThumbnailBufferDescription;
                _ResultImage = new WriteableBitmap(	desc.PixelWidth, desc.PixelHeight,
                                                    96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                // The array supplies its own length, Stride gives the bytes per row, and 0 is the
                // offset in the array where the pixels start.
                _ResultImage.WritePixels(new System.Windows.Int32Rect(0,0,desc.PixelWidth, desc.PixelHeight),
                                            buffer, desc.Stride, 0);
                return true;
            }
            return false;
        }

        #endregion

        public WriteableBitmap ResultImage { get { return _ResultImage;  } }
    }
}
