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

        // The editors' own change kinds, each a value of its own.
        Redo = 24,
        Closing = 25,
        Deleted = 26,
        DirtyState = 27,
        ClipInfo = 28,
        Locking = 29,
        State = 30,
        NodeProperty = 31,
        SequenceSimulation = 32,
        TransformationApplied = 33,
        OBJECT_RESOLUTION_CHANGED = 34,
        OBJECT_VIDEO_FRAME_RATE_CHANGED = 35,
        ChangeTypeTracksChanged = 36,
        ChangeTypeSequenceParent = 37,
        ChangeRootAndIdsConversion = 38,
        kDocUndoableAction = 39,
        kDocumentChangedSelectSeries = 40,
        kDocumentChangedSelectEpisode = 41,
        kDocumentChangedSelectInstance = 42,

        // Spellings used by several parts.
        Undo = UndoRedo,
        Undone = UndoRedo,
        Redone = UndoRedo,
        Closed = Close,
        Inserted = SegmentInserted,
        SimulateChange = Modifed_Simulate,
        OBJECT_DELETED = Deleted
    };
}
