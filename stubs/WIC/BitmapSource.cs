// Stand-in for a WIC bitmap: the encoded image bytes, which the stand-in passes through unchanged.
namespace System.Windows.Media.Imaging
{
	public class BitmapSource
	{
		internal byte[] EncodedImage;
	}
}
