/*
 * A snapshot view that exposes a transition effect and a default duration.
 */
namespace Braveren.TaltaNia
{

    public interface IPhotoBucket : IObjectSnapshot, IQueryInterface
    {
        IEffect Transition { get; }
        MTime DefaultDuration { get; }
    }
}
