/*
 * Read-only tag strings, indexed by int.
 */
namespace Braveren.TaltaNia
{
    //! @ingroup PublicInterfaces

    public interface ITagCollection
    {
        string this[int index] { get; }
    }
}
