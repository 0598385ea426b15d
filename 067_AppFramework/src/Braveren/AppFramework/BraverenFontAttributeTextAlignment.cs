namespace Braveren.AppFramework
{
    /// <summary>
    /// The alignment of a text, as the engine's alignment parameter numbers it.
    /// </summary>
    public enum BraverenFontAttributeTextAlignment
    {
        Left,
        Center,
        Right
    }
}
