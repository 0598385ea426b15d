/*
 * Gives read and write access to the media player behind a video output.
 */
namespace Braveren.RenroTia.Api
{
    public interface IVideoOutput
    {
        IMediaPlayer MediaPlayer { get; set; }
    }
}
