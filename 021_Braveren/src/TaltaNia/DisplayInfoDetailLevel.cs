namespace Braveren.TaltaNia
{
    /// <summary>
    /// How much of an object's display info is built: a short summary, the full info, or the
    /// tracker's form without the Video/Audio section headers.
    /// </summary>
    public enum DisplayInfoDetailLevel
    {
        Short,
        Full,
        Tracker
    }
}
