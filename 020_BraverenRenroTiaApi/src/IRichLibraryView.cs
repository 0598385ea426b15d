namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Defines the view interface of the media library with bar tools.
    /// </summary>
    public interface IRichLibraryView : IMediaLibraryView
    {
        /// <summary>
        /// Gets or sets the visible parts of the browser layout
        /// </summary>
        BrowserLayoutParts VisibleParts { get; set; }

        /// <summary>
        /// Sets the panel which hosts the bar tools
        /// </summary>
        /// <param name="panel">the panel</param>
        void SetBarToolPanel(object panel);
    }
}
