/*
 * Chooses a set of tracks; MainTrack is zero, Video three.
 */
namespace Braveren.TaltaNia
{
    public enum TrackSelector
    {
        MainTrack,
        ActiveTracks,
        All,
        // The video tracks.
        Video
    }
}
