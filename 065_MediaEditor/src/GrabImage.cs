/*
 * Cache target that turns a raw thumbnail buffer into a frozen WPF BitmapSource held in
 * _bitmapSource. Only the pointer overload of Create builds an image; the byte-array overload
 * returns false.
 */
using Braveren.AppFramework;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using Braveren.RenroTia.EditorComponents;

namespace MediaEditor
{
	class GrabImage : ICacheDataTarget
	{
		public BitmapSource _bitmapSource = null;
		#region ICacheDataTarget
		public CacheItemCreationHints CreationHints { get { return CacheItemCreationHints.Instant; } }
		public bool NotifyNewRequest(ICacheRequest request) { return true; }
		public bool Create(ICacheRequest request, byte[] pixels, object bufferDesc) { return false; }
		#endregion ICacheDataTarget

		#region ICacheDataTarget3
		public bool Create(ICacheRequest request, System.IntPtr pixels, object bufferDesc)
		{
			ThumbnailBufferDescription bmd = bufferDesc as ThumbnailBufferDescription;
			PixelFormat pixelFormat = PixelFormats.Default;
			// Only 24 and 32 bits per pixel are mapped; any other depth keeps
			// PixelFormats.Default.
			switch (bmd.BitsPerPixel)
			{
				case 24: pixelFormat = PixelFormats.Bgr24; break;
				case 32: pixelFormat = PixelFormats.Bgr32; break;
			}

			int width = bmd.PixelWidth;
			int height = bmd.PixelHeight;
			if ((width > 0) && (height > 0))
			{
				int stride = bmd.Stride;

				System.IntPtr p = new System.IntPtr(pixels.ToInt64());

				// DPI is fixed at 96 so pixel size equals device-independent size; Freeze makes
				// the image immutable and usable from other threads.
				_bitmapSource = BitmapSource.Create(width, height, 96, 96, pixelFormat, null, p, (int)bmd.BufferSize, stride);
				_bitmapSource.Freeze();
			}
			else
				_bitmapSource = null;
			// Returns true even when no image was built, e.g. a 0-wide buffer leaves _bitmapSource
			// null.
			return (true);
		}
		#endregion ICacheDataTarget
	}
}
