/*
 * Supplies the timeline view for DVD timeline models. GetRanking marks any model whose runtime
 * type implements IDVDTimelineModel as preferred and all others as unsupported, while Create
 * builds a TimelineView without checking the model.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace Braveren.RenroTia.EditorComponents.DVDEditorComponents
{
    public class DVDTimelineViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            return new TimelineView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (!typeof(IDVDTimelineModel).IsAssignableFrom(model.GetType()))
                return MvRanking.NotSupported;

            return MvRanking.PreferredRank;
        }

        #endregion

    }
}
