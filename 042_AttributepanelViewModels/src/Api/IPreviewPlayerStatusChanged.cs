namespace Api
{
    /// <summary>
    /// A panel that follows the preview player's time.
    /// </summary>
    public interface IPreviewPlayerStatusChanged
    {
        void PreviewPlayerStatusChanged(object sender, PreviewPlayerStatusChangedEventArgs e);
    }
}
