/*
 * Maps the four hint configs the ranking accepts to the navigator's select and move-view flags,
 * for NavigatorModel instances only.
 */
using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class NavigatorViewFactory : IViewFactory
	{
		#region IViewFactory Members

		public IView Create(IModel model, MvViewHint hint)
		{
			if ((string)hint.config == "NavigatorView")
				return new NavigatorView(model, true, true);
			if ((string)hint.config == "NavigatorView NoSelection")
				return new NavigatorView(model, false, true);
			if ((string)hint.config == "NavigatorView NoMoveView")
				return new NavigatorView(model, true, false);
			// "NavigatorView NoSelectionMoveView", and any other config, gets both flags off.
			return new NavigatorView(model, false, false);
		}

		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			if (!typeof(NavigatorModel).IsAssignableFrom(model.GetType()))
				return MvRanking.CantUse;

			// Create itself checks neither model nor config; this ranking is where both are
			// tested, and all four names report NotSuggested.
			if ((string)hint.config == "NavigatorView" ||
				(string)hint.config == "NavigatorView NoSelection" ||
				(string)hint.config == "NavigatorView NoMoveView" ||
				(string)hint.config == "NavigatorView NoSelectionMoveView")
				return MvRanking.NotSuggested;

			return MvRanking.CantUse;
		}

		#endregion
	}
}
