/*
 * Describes what a player plays: its start and end times, boundary and preview-adjust modes,
 * source categories and routings, per-position video and audio source info, and whether it has 3D
 * content.
 */
namespace Braveren.TaltaNia
{
    public interface IPlayee
    {
        bool IsNullPlayee
        {
            get;
        }

        MTime Start
        {
            get;
        }

        MTime End
        {
            get;
        }

        bool SetBoundaryMode(PlayeeBoundaryMode mode);

        bool SetPreviewAdjustMode(bool active);

        SourceCategories Categories
        {
            get;
        }

        Routings GetRoutings(SourceCategories categories);

        /// <summary>
        /// Returns a bool and fills info through an out parameter, so test the bool before reading
        /// info.
        /// </summary>
        bool GetVideoSourceInfo(MTime position, out VideoSourceInfo info);

        bool GetAudioSourceInfo(MTime position, out AudioSourceInfo info);

        bool Has3DContent();
    }
}
