/*
 * Contract exposing one settable media player reference.
 */
namespace Braveren.RenroTia.Api
{
    public interface IAudioOutput
    {
        IMediaPlayer MediaPlayer { get; set; }
    }
}
