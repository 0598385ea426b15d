/*
 * Tells the view manager which views belong to the path editor models. Create builds the matching
 * view for PathEditorModel, PathPositionEditorModel or EaseEditorModel and returns null otherwise.
 * GetRanking rates those three as within the toolset and all other models as inapplicable.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class PathEditorViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            if (model is PathEditorModel)
            {
                return new PathEditorView();
            }
            else if (model is PathPositionEditorModel)
            {
                return new PathPositionEditorView();
            }
            else if (model is EaseEditorModel)
            {
                return new EaseEditorView();
            }
            else
            {
                return null;
            }
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is PathEditorModel || model is PathPositionEditorModel || model is EaseEditorModel)
            {
                return MvRanking.WithinToolset;
            }
            return MvRanking.Inapplicable;
        }
    }
}
