/*
 * Exposes a media item's track index and track name, read-only.
 */
namespace Cyrofen.TaltaNia.MultiCam
{
    public interface IMediaExtern
    {
        uint TrackIndex { get; }

        string TrackName { get; }
    }
}
