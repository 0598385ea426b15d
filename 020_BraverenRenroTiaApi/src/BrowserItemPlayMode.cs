namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// How a browser item is played when the user asks to play it.
    /// </summary>
    public enum BrowserItemPlayMode
    {
        None,
        Background,
        FullScreen,
        InPlace,
        InPlaceNotSupported,
        PlayInSource,
        Present,
        Preview,
        PreviewInWindow,
        PreviewPreferred,
    }
}
