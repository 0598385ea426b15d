namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Whether a scrubber shows the time bubble over its thumb.
    /// </summary>
    public enum ScrubberView
    {
        Wbubble,
        NObubble
    }
}
