/*
 * Supplies MovieEditorTabView for models whose exact runtime type is MovieEditorTabModel.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    using Braveren.AppFramework.WPF;

    public class MovieEditorTabViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new MovieEditorTabView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Exact type comparison, so subclasses of MovieEditorTabModel are rated NotApplicable.
            if (typeof(MovieEditorTabModel) != model.GetType())
            {
                return MvRanking.NotApplicable;
            }

            return MvRanking.Optimal;
        }
    }
}
