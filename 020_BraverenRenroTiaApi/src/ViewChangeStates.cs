namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// What changed in a view. Each value is its own bit, so the views combine them with | and
    /// test them with &amp;; the names in the last group are other spellings of the values above.
    /// </summary>
    [System.Flags]
    public enum ViewChangeStates : long
    {
        /// <summary>
        /// Start, change and end values come in triples for scrolling and zooming, and for
        /// simulation.
        /// </summary>
        notspecified = 0,

        document = 1L << 0,

        documentSimulating = 1L << 1,

        documentSimulateStart = 1L << 2,

        documentSimulateEnd = 1L << 3,

        scrollingStart = 1L << 4,

        scrolling = 1L << 5,

        scrollingEnd = 1L << 6,

        zoomingStart = 1L << 7,

        zooming = 1L << 8,

        zoomingEnd = 1L << 9,

        changeViewSize = 1L << 10,

        changeVisible = 1L << 11,

        changeProperty = 1L << 12,

        /// <summary>
        /// Forces a refresh of every track.
        /// </summary>
        refreshall = 1L << 13, // indicates that in a timeline all tracks have to be refreshed.

        // The timeline's own changes.
        Commit = 1L << 14,
        Correction = 1L << 15,
        Effects = 1L << 16,
        KeepAnchor = 1L << 17,
        MediaRelinked = 1L << 18,
        Modified = 1L << 19,
        OfflineView = 1L << 20,
        Panning = 1L << 21,
        Speed = 1L << 22,
        Transition = 1L << 23,
        ViewOnly = 1L << 24,
        ChangeDisplayMode = 1L << 25,
        SequenceTrackStructure = 1L << 26,
        ScrollRangeMove = 1L << 27,
        ScrollRangeEnd = 1L << 28,
        ScrollMouseHandleStart = 1L << 29,
        ScrollMouseHandleMove = 1L << 30,
        ScrollMouseHandleEnd = 1L << 31,
        ScrollingToEnding_Scubber = 1L << 32,

        // Clip controls.
        VCS_CLIPS_MODIFIED = 1L << 33,
        VCS_CLIPS_MODIFIED_WITHPROP = 1L << 34,
        VCS_CLIPS_UPDATED = 1L << 35,
        VCS_EDITSTART = 1L << 36,
        VCS_FADE_REFRESH = 1L << 37,
        VCS_MEDIA_UPDATE = 1L << 38,
        VCS_RECLOCATE = 1L << 39,
        VCS_SUGGESTIONS_CHANGED = 1L << 40,
        VCS_VIEW = 1L << 41,

        // Track panels.
        VST_200_PIXELS = 1L << 42,
        VST_SCROLL_TO_VIDEO = 1L << 43,
        VST_SLIDER_CHANGE = 1L << 44,

        // Ruler and scroll bar states.
        ViewChangeOn_UpdateRulerNameChanged = 1L << 45,
        ViewChangeOn_UpdateRulerDisable = 1L << 46,
        ViewChangeOff_UpdateRulerNameChanged = 1L << 47,
        ViewChangeOff_UpdateRulerDisable = 1L << 48,
        ViewChangeOff_UpdateRulerHidden = 1L << 49,
        ViewChangeHide_UpdateRulerHidden = 1L << 50,

        // Timeline control.
        vcsChanged = 1L << 51,
        vcsSelection = 1L << 52,
        vcsMarkInOut = 1L << 53,
        vcsTimeChange = 1L << 54,

        // Names the views use for the values above.
        None = notspecified,
        Unknown = notspecified,
        Simulation = documentSimulating,
        ScrollStart = scrollingStart,
        Scroll = scrolling,
        Zoom = zooming,
        ZoomX = zooming,
        VCS_ZOOM = zooming,
        VST_ZOOM_CHANGE = zooming,
        ClipProperty = changeProperty,
        VCS_CLIPS_PROP_CHANGED = changeProperty,
        RefreshAll = refreshall,
        VCS_FULL_REFRESH = refreshall,
    }
}
