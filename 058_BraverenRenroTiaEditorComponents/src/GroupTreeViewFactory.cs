/*
 * Builds a GroupTreeView bound to the given model. The ranking matches only GroupTreeModel
 * instances, so this factory is never picked for any other model.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Makes the view of a library group tree.
    /// </summary>
    public class GroupTreeViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            GroupTreeView view = new GroupTreeView();
            view.Model = model;
            return view;
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            return model is GroupTreeModel ? MvRanking.ModelMatch : MvRanking.NoMatch;
        }
    }
}
