/*
 * Creates WatchFolderEditorView and ranks it as preferred only for WatchFolderEditorModel.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
    public class WatchFolderEditorViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new WatchFolderEditorView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Every other model type is ranked unusable.
            if (model is WatchFolderEditorModel)
                return MvRanking.Prefered;

            return MvRanking.Unusable;
        }
    }
}
