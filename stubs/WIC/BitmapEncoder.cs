// Stand-in for the WIC encoder: it writes the frame's encoded image again with the frame's metadata in
// the stand-in's XMP segment, with the blank space its padding queries ask for.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media.Imaging
{
	public class BitmapEncoder
	{
		private readonly IList<BitmapFrame> _frames = new List<BitmapFrame>();

		public static BitmapEncoder Create(Guid containerFormat)
		{
			if (containerFormat != BitmapCodecInfo.JpegContainerFormat)
				throw new NotSupportedException("No imaging component found for this container format.");
			return new BitmapEncoder();
		}

		public IList<BitmapFrame> Frames
		{
			get { return _frames; }
		}

		public void Save(Stream stream)
		{
			BitmapFrame frame = _frames[0];
			BitmapMetadata metadata = (BitmapMetadata)frame.Metadata;
			int length = JpegXmpSegment.Packet(metadata.Queries, 0).Length + metadata.Padding;
			byte[] image = JpegXmpSegment.Replace(frame.EncodedImage, JpegXmpSegment.Packet(metadata.Queries, length));
			stream.Write(image, 0, image.Length);
		}
	}
}
