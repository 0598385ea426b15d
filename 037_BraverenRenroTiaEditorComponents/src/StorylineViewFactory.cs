/*
 * Builds storyline views for the view framework and offers itself only for models that implement
 * IStorylineModelInternal.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal class StorylineViewFactory : IViewFactory
    {
        #region IViewFactory Members

        /// <summary>
        /// Returns a new StorylineView on each call and does not look at the model or the hint.
        /// </summary>
        public IView Create(IModel model, MvViewHint hint)
        {
            return new StorylineView();
        }

        /// <summary>
        /// Rank how well this factory suits the given model
        /// </summary>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            if((model is Braveren.RenroTia.EditorComponents.MovieEditorComponents.IStorylineModelInternal))
            {
                return MvRanking.NormalPriority;
            }
            return MvRanking.DontUse;
        }
        #endregion
    }
}
