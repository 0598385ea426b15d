/*
 * Registers DeleteItemsView as the generic view for DeleteItemsModel instances and declines every
 * other model type.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class DeleteItemsViewFactory : IViewFactory
    {
        /// <summary>
        /// Does not check the model type. It relies on GetRanking having ruled out other models.
        /// </summary>
        public IView Create(IModel model, MvViewHint hint)
        {
            return new DeleteItemsView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model as DeleteItemsModel != null)
                return MvRanking.GenericView;

            return MvRanking.IsNotView;
        }
    }
}
