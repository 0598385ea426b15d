namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The mask editor's preview of the mask asset (MaskAssetPreviewModel): a source preview whose
    /// transport shows the marks the model sets to the part of the asset the linked clip uses.
    /// </summary>
    public class MaskAssetPreviewView : SourcePreviewView
    {
        public override string ViewName
        {
            get { return "MaskAssetPreviewView"; }
        }
    }
}
