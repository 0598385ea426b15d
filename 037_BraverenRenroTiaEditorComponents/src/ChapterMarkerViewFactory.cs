/*
 * Lets the view framework choose ChapterMarkerView for chapter marker models and build one view
 * per model.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class ChapterMarkerViewFactory : IViewFactory
    {

        public IView Create(IModel model, MvViewHint hint)
        {
            return new ChapterMarkerView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Any ChapterMarkerModel or subclass ranks as a model override, and every other model
            // ranks as no match. The hint is not used.
            if (typeof(ChapterMarkerModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.ModelOverride;
            }
            return MvRanking.NoMatch;
        }
    }
}
