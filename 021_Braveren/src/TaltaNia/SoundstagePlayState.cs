/*
 * Soundstage playback: stopped is 0 and playing is 1.
 */
namespace Braveren.TaltaNia
{
    public enum SoundstagePlayState : int
    {
        Stopped = 0, Playing = 1
    }
}
