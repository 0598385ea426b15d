namespace Api
{
    /// <summary>
    /// A panel that follows objects dragged in the preview.
    /// </summary>
    public interface IPreviewPlayerDrag
    {
        void PreviewPlayerDrag(object sender, PreviewPlayerDragEventArgs e);
    }
}
