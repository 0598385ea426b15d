/*
 * Read-only placement of a transition: track index, record-in, duration, edit mode, snap and type.
 */
namespace Braveren.TaltaNia
{
    public interface ITransitionToken
    {
        uint TrackIndex { get; }
        MTime RecIn { get; }
        MTime Duration { get; }
        SequenceEditMode Mode { get; }
        bool StaticBehaviour { get; }
        uint Snap { get; }
        int Type { get; }
    }
}
