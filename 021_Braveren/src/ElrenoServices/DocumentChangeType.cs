namespace Braveren.TaltaNia
{
    /// <summary>
    /// Describes the type of document change.
    /// </summary>
    public enum DocumentChangeType
    {
        /// <summary>
        /// A virgin document event type -- not used!
        /// </summary>
        None,

        /// <summary>
        /// One of more objects have been changed.
        /// </summary>
        Modified,

        /// <summary>
        /// The overall document was closed
        /// </summary>
        Close,

        /// <summary>
        /// Project level metadata has been changed
        /// </summary>
        Metadata,

        /// <summary>
        /// estimated video modified event from Track::RazorCut
        /// </summary>
        Modifed_Simulate = 4,

        /// <summary>
        /// Values 7 and above are numbered explicitly, and value 7 is skipped. Keep these numbers
        /// fixed, because they may be exchanged as integers.
        /// </summary>
        Simulate_Start = 5,

        Simulate_End = 6,

        UndoRedo = 8,

        Failed = 9,

        Subcommand = 10,

        Opened = 11,

        ChildMoved = 12,

        SegmentInserted = 13,

        SelectionChanged = 14,

        Refresh = 15,

        Reloaded = 16,
        // A parameter's keyframe was added, removed or moved in time.
        ParameterKeyframeAdded = 17,
        ParameterKeyframeRemoved = 18,
        ParameterKeyframeTimeModified = 19,
        // A preset replaced, or recreated, the objects of a title.
        ObjectIdsForTitleReplaced = 20,
        ObjectIdsForTitleRecreated = 21,
        // The document was saved.
        Save = 22,
        // The engine must compile the changed object's graph again before it plays.
        RecompileRequired = 23,

        // Spellings used by several parts (see DECISIONS.md of the engine core).
        Undo = UndoRedo,
        Redo = UndoRedo,
        Undone = UndoRedo,
        Redone = UndoRedo
    };
}
