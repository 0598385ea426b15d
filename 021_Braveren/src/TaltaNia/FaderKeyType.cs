namespace Braveren.TaltaNia
{
    /// <summary>
    /// What a fader key at a time is: the start of a fade, a level point or the end of a fade.
    /// </summary>
    public enum FaderKeyType
    {
        KeyIn,
        Value,
        KeyOut,
    }
}
