/*
 * Supplies Motion3DTrackEditorView instances and ranks itself Good only for models whose type is
 * Motion3DTrackEditorModel or derives from it.
 */
using Braveren.AppFramework.WPF;
using System.Resources;
using Braveren.AppFramework;

namespace Motion3DTrackEditor
{
    /// <summary>
    /// Class name    : Motion3DTrackEditorViewFactory
    /// Area          : Motion3DTrackEditor
    /// Synopsis      : IViewFactory
    /// </summary>
    public class Motion3DTrackEditorViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // Model and hint are ignored, and a new view is returned on every call.
            return new Motion3DTrackEditorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if(!typeof(Motion3DTrackEditorModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.Low;
            }
                       
            return MvRanking.Good;
        }
    }
}
