namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Scrub slider of a preview media player with the transport's buttons below it.
    /// </summary>
    public class PreviewMediaPlayerTransportView : PreviewMediaPlayerTimelineView
    {
        public PreviewMediaPlayerTransportView()
            : base("Buttons", true)
        {
        }

        public override string ViewName
        {
            get { return "PreviewMediaPlayerTransport"; }
        }
    }
}
