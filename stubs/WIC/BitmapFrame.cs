// Stand-in for a WIC image frame: the encoded image and its metadata.
using System.Collections.ObjectModel;
using System.IO;

namespace System.Windows.Media.Imaging
{
	public class BitmapFrame : BitmapSource
	{
		private ImageMetadata _metadata;
		private Stream _stream;

		internal BitmapFrame(byte[] image, ImageMetadata metadata, Stream stream)
		{
			EncodedImage = image;
			_metadata = metadata;
			_stream = stream;
		}

		public ImageMetadata Metadata
		{
			get { return _metadata; }
		}

		public BitmapSource Thumbnail
		{
			get { return null; }
		}

		public ReadOnlyCollection<ColorContext> ColorContexts
		{
			get { return null; }
		}

		public InPlaceBitmapMetadataWriter CreateInPlaceBitmapMetadataWriter()
		{
			return new InPlaceBitmapMetadataWriter(_stream, EncodedImage, (BitmapMetadata)_metadata);
		}

		/// <summary>
		/// This stub ignores the thumbnail and color contexts it is given, unlike WPF, whose
		/// created frame keeps them.
		/// </summary>
		public static BitmapFrame Create(BitmapSource source, BitmapSource thumbnail, BitmapMetadata metadata, ReadOnlyCollection<ColorContext> colorContexts)
		{
			return new BitmapFrame(source.EncodedImage, metadata, null);
		}
	}
}
