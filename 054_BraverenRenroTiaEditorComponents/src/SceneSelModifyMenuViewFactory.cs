/*
 * Creates a SceneSelModifyMenuView for whatever model it gets. Only GetRanking filters, requiring
 * this view for SceneSelModifyMenuModel and its subclasses and rejecting all other models.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class SceneSelModifyMenuViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new SceneSelModifyMenuView(model);
        }


        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if(model is SceneSelModifyMenuModel)
                return MvRanking.RequiredRank;                
            else
                return MvRanking.NotSupported;
        }

        #endregion
    }
}
