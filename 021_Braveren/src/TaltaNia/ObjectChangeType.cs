namespace Braveren.TaltaNia
{
    public enum ObjectChangeType : int
    {
        None = 0,       // Object was not changed
        Added,          // Object was added
        Deleted,        // Object was deleted
        Modified,       // Object was modified
        /// <summary>
        /// Used when an object changes because something it depends on changed.
        /// </summary>
        DependentModified,

        // Spellings used by several parts (see DECISIONS.md of the engine core).
        Add = Added,
        Removed = Deleted
    }
}
