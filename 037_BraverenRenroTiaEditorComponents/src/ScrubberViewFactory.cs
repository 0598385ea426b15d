/*
 * Creates a ScrubberView for a NavigatorModel, choosing the bubble style from the hint config, and
 * ranks only "ScrubberView" and "ScrubberViewNoBubble" as usable.
 */
using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class ScrubberViewFactory : IViewFactory
	{
		#region IViewFactory Members

		public IView Create(IModel model, MvViewHint hint)
		{
			// Only the exact config "ScrubberViewNoBubble" gives NObubble; everything else,
			// including null, gives Wbubble.
			return new ScrubberView(model) { ScrubberType = ((string)hint.config == "ScrubberViewNoBubble" ? Braveren.AppFramework.WPF.ScrubberView.NObubble : Braveren.AppFramework.WPF.ScrubberView.Wbubble) };
        }

		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			if (!typeof(NavigatorModel).IsAssignableFrom(model.GetType()))
				return MvRanking.CantUse;

			if ((string)hint.config == "ScrubberView" || (string)hint.config == "ScrubberViewNoBubble")
				return MvRanking.NotSuggested;

			return MvRanking.CantUse;
		}

		#endregion
	}
}
