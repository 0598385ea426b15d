using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Factory for a MultiCamTrackView.
    /// </summary>
    public class MultiCamTrackViewFactory : IViewFactory
    {
        /// <summary>
        /// Create a MultiCamTrackView
        /// </summary>
        /// <param name="model"></param>
        /// <param name="hint"></param>
        /// <returns></returns>
        public IView Create(IModel model, MvViewHint hint)
        {
            // Any model is accepted here; the ranking below decides whether this factory gets
            // asked at all.
            MultiCamTrackModel compactLibraryModel = model as MultiCamTrackModel;
            // The view is stored in a static field on the model type, so only the most recently
            // created view is reachable and a second view replaces the first.
            MultiCamTrackModel._view = new MultiCamTrackView();
            return MultiCamTrackModel._view;
        }

        /// <summary>
        /// Return how good a such a view would be if asked for it.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="hint"></param>
        /// <returns></returns>
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Subclasses of MultiCamTrackModel also rank Excellent; every other model type is
            // declined.
            if (!typeof(MultiCamTrackModel).IsAssignableFrom(model.GetType()))
            {
                return MvRanking.IDontKnow;
            }
            return MvRanking.Excellent;
        }
    }
}
