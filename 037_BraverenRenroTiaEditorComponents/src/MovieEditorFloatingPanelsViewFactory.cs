/*
 * Lets the view framework pick a view for a model: only ISurroundPanelModel is handled, getting a
 * SurroundPanelView and a hint ranking, while any other model gets no view and ranking none, so
 * Create and GetRanking must be changed together.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class MovieEditorFloatingPanelsViewFactory : Braveren.AppFramework.WPF.IViewFactory
    {
        #region IViewFactory Members

        public Braveren.AppFramework.WPF.IView Create(Braveren.AppFramework.WPF.IModel model, Braveren.AppFramework.WPF.MvViewHint hint)
        {
            if (model is ISurroundPanelModel)
            {
                return new SurroundPanelView();
            }
            return null;
        }

        public Braveren.AppFramework.WPF.MvRanking GetRanking(Braveren.AppFramework.WPF.IModel model, Braveren.AppFramework.WPF.MvViewHint hint)
        {
            if (model is ISurroundPanelModel)
            {
                return Braveren.AppFramework.WPF.MvRanking.MvRankingHint;
            }
            return Braveren.AppFramework.WPF.MvRanking.MvRankingNone;
        }

        #endregion
    }
}
