using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Shorter call forms of IPreviewMediaPlayerModel.
    /// </summary>
    public static class PreviewMediaPlayerModelExtensions
    {
        /// <summary>
        /// Plays the clip of the track (not the entire track) from the initial position.
        /// </summary>
        public static void SetClip(this IPreviewMediaPlayerModel player, ITrack track, IBaseClip clip, MTime InitialPosition)
        {
            player.SetClip(track, clip, InitialPosition, false);
        }
    }
}
