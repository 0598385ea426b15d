namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Explicit values keep stored numbers stable; add new modes after 14.
    /// </summary>
    public enum PlayerBarViewModes
    {
        None = 0,
        Source = 1,
        Timeline = 2,
        Menu = 3,

        Panorama = 4,
        PanoramaView = 5,
        PanoPreview = 6,
        PAZ = 7,
        PAZView = 8,
        SeamlessView = 9,
        ColorGrade = 10,
        FishEyeEdit = 11,
        MaskPreview = 12,
        MaskAssetPreview = 13,

        PathPreview = 14,
        // The movie editor's viewer layouts: two viewers side by side, or the viewers stacked in
        // levels; and the mode that keeps its viewer while a scrub is received from elsewhere.
        Dual = 15,
        MultiLevel = 16,
        PixieReceivingScrubbingMode = 17,
        // The trim viewer, which a dual layout prefers beside the timeline.
        Trim = 18,
        // The template editor's name for the trim viewer.
        SubclipMode = Trim,
        // The viewer that is playing; colour grading waits while it is active.
        ePBV_Play = 19,
    }
}
