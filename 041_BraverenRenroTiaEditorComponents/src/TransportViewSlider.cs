using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Shows only the transport's scrub slider: the preview transport under its own name.
    /// </summary>
    public class TransportViewSlider : TransportViewPreview, IPublicInterface
    {
        public new string Description
        {
            get { return "Transport Slider only"; }
        }

        public override string ViewName
        {
            get { return "Transport Slider"; }
        }
    }
}
