/*
 * Creates the preview view only when the hint asks for it by id, and ranks itself as a good match
 * only for models implementing IVideoPreviewModel.
 */
using System;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.VideoPreview
{
    /// <summary>
    /// Factory of the export's preview view.
    /// </summary>
    public class VideoPreviewViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // A null config converts to an empty string and so never matches.
            if (Convert.ToString(hint.config) == VideoPreviewView.ViewId)
                return new VideoPreviewView();
            return null;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(IVideoPreviewModel).IsAssignableFrom(model.GetType()))
                return MvRanking.None;
            return MvRanking.Good;
        }
    }
}
