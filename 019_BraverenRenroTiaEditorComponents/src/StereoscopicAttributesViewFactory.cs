/*
 * Supplies stereoscopic attribute views. GetRanking accepts only StereoscopicAttributesModel,
 * while Create builds the view for whatever model it receives.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class StereoscopicAttributesViewFactory : IViewFactory
    {
        #region Public Methods

        public IView Create(IModel model, MvViewHint hint)
        {
            return new StereoscopicAttributesView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if (model is StereoscopicAttributesModel)
            {
                return (MvRanking.Best);
            }

            return MvRanking.NotApplicable;
        }

        #endregion
    }
}
