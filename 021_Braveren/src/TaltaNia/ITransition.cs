/*
 * Declares a transition, as ITrack's fades return, adding only a selected flag.
 */
namespace Braveren.TaltaNia
{
    public interface ITransition : IObjectSnapshot, IQueryInterface, IImageSource, IAccessProperty
    {
        bool IsSelect { get; }
    }
}
