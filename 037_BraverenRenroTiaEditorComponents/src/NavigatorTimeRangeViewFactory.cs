/*
 * Creates a NavigatorTimeRangeView for any request, but ranks it usable only for a NavigatorModel
 * or subclass whose hint config is exactly "NavigatorTimeRangeView".
 */
using Braveren.AppFramework.WPF;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class NavigatorTimeRangeViewFactory : IViewFactory
	{
		#region IViewFactory Members

		public IView Create(IModel model, MvViewHint hint)
		{
			return new NavigatorTimeRangeView(model);
        }

		public MvRanking GetRanking(IModel model, MvViewHint hint)
		{
			if (!typeof(NavigatorModel).IsAssignableFrom(model.GetType()))
				return MvRanking.CantUse;

			// A config that is not a string makes this cast throw.
			if ((string)hint.config == "NavigatorTimeRangeView")
				return MvRanking.NotSuggested;

			return MvRanking.CantUse;
		}

		#endregion
	}
}
