/*
 * Factory that picks the player view for a model: DVD player models get a DVDPlayerView and any
 * other model gets a TitlePlayerView.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class IMGPlayerViewFactory : IViewFactory
    {
        #region IViewFactory Members

        public IView Create(IModel model, MvViewHint hint)
        {
            if (model is DVDPlayerModel)
            {
                return new DVDPlayerView(model);
            }
            else
            {
                return new TitlePlayerView(model);
            }
        }

        /// <summary>
        /// Claims an exact match for title and DVD player models and their subtypes, and marks any
        /// other model as unusable.
        /// </summary>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if ((typeof(TitlePlayerModel).IsAssignableFrom(model.GetType())))
            {
                return MvRanking.Exact;
            }
            else if ((typeof(DVDPlayerModel).IsAssignableFrom(model.GetType())))
            {
                return MvRanking.Exact;
            }
            else
            {
                return MvRanking.Unusable;
            }
        }

        #endregion
    }
}
