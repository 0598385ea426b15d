/*
 * Deduces a video or image format from a given one, returning it through out with a success bool.
 */
namespace Braveren.TaltaNia
{
    public interface IVideoFormatMatcher
    {
        bool DeduceVideoFormat(VideoFormat videoFormat, out VideoFormat deducedVideoFormat);
        bool DeduceImageFormat(VideoFormat imageFormat, out VideoFormat deducedVideoFormat);
    }
}
