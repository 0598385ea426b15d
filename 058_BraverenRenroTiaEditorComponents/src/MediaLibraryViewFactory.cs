/*
 * Builds a MediaLibraryView for the given model. The ranking matches only MediaLibraryModel
 * instances, so the framework picks this factory only for library models.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Makes the library's item browser for a library model.
    /// </summary>
    public class MediaLibraryViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            MediaLibraryView view = new MediaLibraryView();
            view.Model = model;
            return view;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            return model is MediaLibraryModel ? MvRanking.ModelMatch : MvRanking.NoMatch;
        }
    }
}
