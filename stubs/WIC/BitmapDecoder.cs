// Stand-in for the WIC decoder: it reads a JPEG image and its metadata from the stand-in's XMP segment.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace System.Windows.Media.Imaging
{
	public class BitmapDecoder
	{
		private readonly ReadOnlyCollection<BitmapFrame> _frames;
		private readonly BitmapCodecInfo _codecInfo = new BitmapCodecInfo();

		private BitmapDecoder(Stream stream, byte[] image)
		{
			BitmapMetadata metadata = new BitmapMetadata(JpegXmpSegment.Read(image), true);
			_frames = new ReadOnlyCollection<BitmapFrame>(new List<BitmapFrame> { new BitmapFrame(image, metadata, stream) });
		}

		/// <summary>
		/// Throws NotSupportedException for anything but a JPEG image.
		/// </summary>
		public static BitmapDecoder Create(Stream bitmapStream, BitmapCreateOptions createOptions, BitmapCacheOption cacheOption)
		{
			MemoryStream copy = new MemoryStream();
			bitmapStream.Seek(0, SeekOrigin.Begin);
			bitmapStream.CopyTo(copy);
			byte[] image = copy.ToArray();
			if (!JpegXmpSegment.IsJpeg(image))
				throw new NotSupportedException("No imaging component found for this file.");
			return new BitmapDecoder(bitmapStream, image);
		}

		public ReadOnlyCollection<BitmapFrame> Frames
		{
			get { return _frames; }
		}

		public BitmapCodecInfo CodecInfo
		{
			get { return _codecInfo; }
		}
	}
}
