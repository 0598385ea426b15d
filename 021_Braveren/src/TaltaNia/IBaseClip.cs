/*
 * Snapshot of a clip's in point, duration and out point.
 */
namespace Braveren.TaltaNia
{
    public interface IBaseClip : IObjectSnapshot
    {
        MTime ClipIn { get; }
        MTime ClipDuration { get; }
        MTime ClipOut { get; }
    }
}
