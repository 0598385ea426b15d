// Stand-in for the base of WIC image metadata.
namespace System.Windows.Media
{
	public abstract class ImageMetadata
	{
		public abstract ImageMetadata Clone();
	}
}
