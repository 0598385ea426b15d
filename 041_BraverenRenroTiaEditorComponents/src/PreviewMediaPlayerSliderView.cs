namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Only the scrub slider of a preview media player.
    /// </summary>
    public class PreviewMediaPlayerSliderView : PreviewMediaPlayerTimelineView
    {
        public PreviewMediaPlayerSliderView()
            : base(null, true)
        {
        }

        public override string ViewName
        {
            get { return "PreviewMediaPlayerSlider"; }
        }
    }
}
