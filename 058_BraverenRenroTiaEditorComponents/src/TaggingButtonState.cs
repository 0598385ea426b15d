namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The states of the library's tagging button: the tagging panel hidden or shown.
    /// </summary>
    internal enum TaggingButtonState
    {
        Minimized = 0,
        Maximized = 1
    }
}
