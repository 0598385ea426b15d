using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The preview of the clip a mask takes its picture from (the mask asset). Its marks show the
    /// part of the asset the linked clip uses.
    /// </summary>
    public class MaskAssetPreviewModel : GenericPreviewModel
    {
        // The mask editor this preview belongs to (the two refer to each other).
        private readonly MaskEditorModel _maskEditorModel;

        public MaskAssetPreviewModel()
        {
        }

        /// <param name="maskEditorModel">the mask editor whose mask asset this previews</param>
        public MaskAssetPreviewModel(MaskEditorModel maskEditorModel)
        {
            _maskEditorModel = maskEditorModel;
        }

        /// <summary>
        /// Sets the preview's mark in and out to the linked clip's in and out in its asset.
        /// </summary>
        public void RefreshMarkInOut()
        {
            IBaseClip clip = Clip;
            if (clip == null || M_Transport == null)
                return;
            M_Transport.MarkIn = clip.ClipIn;
            M_Transport.MarkOut = clip.ClipOut;
            M_Transport.MarkInState = true;
            M_Transport.MarkOutState = true;
        }
    }
}
