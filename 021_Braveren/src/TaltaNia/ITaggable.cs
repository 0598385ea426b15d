/*
 * Exposes an object's tag collection and its rating.
 */
namespace Braveren.TaltaNia
{
    //! @ingroup PublicInterfaces

    public interface ITaggable
    {
        ITagCollection Tags { get; }
        IRating Rating { get; }
    }
}
