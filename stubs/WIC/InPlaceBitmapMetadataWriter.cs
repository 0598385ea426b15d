// Stand-in for the WIC in-place metadata writer: the changed metadata is written over the image's
// existing XMP segment when it fits there, and the frame it came from reads it from then on.
using System.Collections.Generic;
using System.IO;

namespace System.Windows.Media.Imaging
{
	public sealed class InPlaceBitmapMetadataWriter : BitmapMetadata
	{
		private readonly Stream _stream;
		private readonly byte[] _image;
		private readonly BitmapMetadata _frameMetadata;

		internal InPlaceBitmapMetadataWriter(Stream stream, byte[] image, BitmapMetadata frameMetadata)
			: base(new SortedDictionary<string, string>(frameMetadata.Queries), false)
		{
			_stream = stream;
			_image = image;
			_frameMetadata = frameMetadata;
		}

		/// <summary>
		/// False, with the file unchanged, when the image has no XMP segment, the new metadata is
		/// larger than it, or the stream cannot be written.
		/// </summary>
		public bool TrySave()
		{
			int segment, packet, packetLength;
			if (!_stream.CanWrite || !JpegXmpSegment.Find(_image, out segment, out packet, out packetLength))
				return false;
			byte[] bytes = JpegXmpSegment.Packet(Queries, packetLength);
			if (bytes.Length > packetLength)
				return false;
			_stream.Seek(packet, SeekOrigin.Begin);
			_stream.Write(bytes, 0, bytes.Length);
			_stream.Flush();
			Array.Copy(bytes, 0, _image, packet, bytes.Length);
			_frameMetadata.Queries = new SortedDictionary<string, string>(Queries);
			return true;
		}
	}
}
