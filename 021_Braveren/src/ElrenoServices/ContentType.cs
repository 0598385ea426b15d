/*
 * Kind of media content: video, audio or image, numbered 0 to 2.
 */
namespace Braveren.TaltaNia
{
	public enum ContentType
	{
		Video, Audio, Image
	}
}
