/*
 * Supplies ColumnTextFieldView as the generic view for browser column cells: any
 * IBrowserColumnModel gets the MostPoints ranking, and every other model is Excluded.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class ColumnTextFieldViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new ColumnTextFieldView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is IBrowserColumnModel)
            {
                return MvRanking.MostPoints;
            }

            return MvRanking.Excluded;
        }
    }
}
