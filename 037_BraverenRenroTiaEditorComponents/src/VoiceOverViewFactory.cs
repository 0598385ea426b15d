/*
 * Builds the voice-over view: GetRanking accepts only models implementing IVoiceOverModel, and
 * Create wraps whichever model it receives in a new VoiceOverView without checking it.
 */
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Builds the voice-over panel for a voice-over model.
    /// </summary>
    public class VoiceOverViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            return new VoiceOverView(model);
        }

        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // A null model or any other type gets CantUse.
            return model is IVoiceOverModel ? MvRanking.Good : MvRanking.CantUse;
        }
    }
}
