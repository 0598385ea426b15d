/*
 * Kinds of list change; MovedModified is its own value, 5, not Moved | Modified.
 */
namespace Braveren.TaltaNia
{
    public enum ListElementChangeType
    {
        None = 0,
        Added,
        Removed,
        Moved,
        Modified,
        MovedModified
    }
}
