namespace Braveren.TaltaNia
{
    /// <summary>
    /// Widening scopes, from the solo source alone up to everything.
    /// </summary>
    public enum SoloContextMode
    {
        /// <summary>
        /// No solo mode chosen: nothing is soloed.
        /// </summary>
        None = -1,
        Solo = 0,
        SourceAndBackground = 1,
        Track = 2,
        TrackAndBackground = 3,
        All = 4,
        /// <summary>
        /// Only the clip's correction collection is soloed.
        /// </summary>
        CorrectionCollectionSolo = 5,
        /// <summary>
        /// The title player's fallback solo, in which the video node is not handed on.
        /// </summary>
        DirectQuery = 6
    }
}
