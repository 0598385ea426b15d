namespace Braveren.TaltaNia
{
    public enum PlayeeBoundaryMode
    {
        /// <summary>
        /// Decides whether playback stops at the clip's in and out points.
        /// </summary>
        None,
        Auto,
        IgnoreClipInOut,

        // Spellings used by several parts.
        MoreFrames = IgnoreClipInOut
    }
}
