namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// How the drag feedback of several items is laid out.
    /// </summary>
    public enum LayoutType
    {
        Single,
        Stack
    }
}
