/*
 * Gives the view framework an ExportDVDView, with normal ranking for models that are
 * ExportDVDModel or derive from it and no ranking otherwise; Create ignores both model and hint.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    public class ExportDVDViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new ExportDVDView();
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(ExportDVDModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.MvRankingNone;
            }

            return MvRanking.MvRankingNormal;
        }
        #endregion
    }
}
