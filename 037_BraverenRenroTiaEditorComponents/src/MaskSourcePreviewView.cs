namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The mask editor's preview of a source (the mask's source clip, or the object mask's
    /// source): a source preview, with its inlay, ruler and source transport, that the mask
    /// editor places in its own panes.
    /// </summary>
    public class MaskSourcePreviewView : SourcePreviewView
    {
        public override string ViewName
        {
            get { return "MaskSourcePreviewView"; }
        }
    }
}
