namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Whether the eye dropper is picking a colour.
    /// </summary>
    public enum ColorEyeDropperState
    {
        Released,
        Picking
    }
}
