/*
 * Supplies views for media player models: GetRanking claims only MediaPlayerModel instances, as
 * the best match, and Create returns a new MediaPlayerControl whatever model or hint it is given.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaPlayer
{
    public class MediaPlayerViewFactory : IViewFactory
    {
        #region IViewFactory implementation
        public IView Create( IModel model, MvViewHint hint )
        {
            return new MediaPlayerControl();
        }

        public MvRanking GetRanking( IModel model, MvViewHint hint )
        {
            return model is MediaPlayerModel ? MvRanking.Best : MvRanking.CantHandle;
        }
        #endregion
    }
}
