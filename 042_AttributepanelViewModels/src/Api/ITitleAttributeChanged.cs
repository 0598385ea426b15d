namespace Api
{
    /// <summary>
    /// A panel that reloads when another panel or the host changes an attribute.
    /// </summary>
    public interface ITitleAttributeChanged
    {
        void TitleAttributeChanged(object sender, TitleAttributeChangedEventArgs e);
    }
}
