namespace Braveren.RenroTia.EditorComponents.Smart
{
    #region Enums

    internal enum ClosingState
    {
        EditMore,
        Export,
        None
    }
    
    public enum DbgLevel : uint
    {
        Error,
        Warning,
        General,
        Special
    }

    public enum FocusedZone {
        MediaSelector,
        PreviewButton,
        EditButton,
        ExportButton,
        ThemeSettings,
        VideoSettings,
        ClearButton
    };

    public enum MediaObjectsChangedState
    {
        /// <summary>
        /// These values describe the media objects affected by a change, with None meaning no
        /// change.
        /// </summary>
        Added,             // The added media objects
        Deleted,           // The deleted media objects
        Moved,             // The moved media objects
        None

    };

    public enum ModelStates
    {
        NeedInit,               // Need to init.
        Inited                  // Inited.
    };

    public enum OutAction
    {
        PreviewClip,
        Preview,
        Editor,
        Export,
        Save
    };

    public enum SmartDocumetState
    {
        Transforming,
        Ready,  // Previously known as Generated.
        /// <summary>
        /// Parameters changed since the last run, so the document must be transformed again.
        /// </summary>
        ParametersChanged,  // Indicates that params changed and need to re-transform. Previously known as Dirty.
        NotReady,
        Empty
    };

    public enum TransformationResult
    {
        Success,
        Cancel,
        Error
    };

    public enum ViewChangeStates
    {
        None,
        /// <summary>
        /// Every view that depends on the input model has to be refreshed.
        /// </summary>
        RefreshAll          // All views that require updated by input model changes
    }
    #endregion
}
