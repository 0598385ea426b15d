namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Current timeline interaction; none means idle.
    /// </summary>
    public enum TimelineEditModes
    {
        none,

        clipAdjusting,

        clipMoving,

        fadeAdjusting,

        clipTrimming,

        clipSelecting,

        trimPointSelecting,

        // A command changes the timeline.
        command,

        // The trim arrows move the trim point, or roll it between two clips.
        trimMove,

        trimRoll,

        // The editors' trim tools: a rolling edit at the cursor, the twirly, scrub and multi-effects
        // tools.
        DualRollingEditWithCursor,

        TwirlyTool,

        ScrubTool,

        MultiEffectsTool,

        // Extending the clip selection.
        Extend = clipSelecting
    };
}
