/*
 * A snapshot view that reports media start and end times. Its per-position video and audio info
 * lookups each return a bool and fill a struct through an out parameter.
 */
namespace Braveren.TaltaNia
{
    /// <summary>
    /// @ingroup PublicInterfaces
    /// </summary>
    public interface IResolution : IObjectSnapshot, IQueryInterface
    {
        bool GetVideoSourceInfo(MTime position, out VideoSourceInfo info);
        bool GetAudioSourceInfo(MTime position, out AudioSourceInfo info);

        MTime GetMediaStart();
        MTime GetMediaEnd();
    }
}
