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
        // Opens or closes the block of a collection's child changes in a change list.
        ChildParentModification,
        // Child objects were added to or deleted from the object; the sequence's own properties
        // changed; the object's video resolution changed.
        AddDeleteChildObject,
        SequenceProperties,
        eOCT_OBJECT_RESOLUTION_CHANGED,

        // Spellings used by several parts.
        Add = Added,
        Removed = Deleted
    }
}
