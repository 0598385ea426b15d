using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The panes of the library control, as the bits of the view's BrowserLayoutParts that show
    /// them.
    /// </summary>
    internal static class MediaLibraryStatePanes
    {
        public const BrowserLayoutParts None = 0;
        public const BrowserLayoutParts FilterPane = BrowserLayoutParts.CategoriesTree;
        public const BrowserLayoutParts Menus = BrowserLayoutParts.Toolbar;
        public const BrowserLayoutParts ZoomSlider = BrowserLayoutParts.ViewButtons;
        public const BrowserLayoutParts StatusText = BrowserLayoutParts.StatusBar;
    }
}
