namespace Braveren.TaltaNia
{
    /// <summary>
    /// Widening scopes, from the solo source alone up to everything.
    /// </summary>
    public enum SoloContextMode
    {
        Solo = 0,
        SourceAndBackground = 1,
        Track = 2,
        TrackAndBackground = 3,
        All = 4
    }
}
