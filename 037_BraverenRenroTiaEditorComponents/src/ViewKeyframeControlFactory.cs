/*
 * Creates ViewKeyframeControl instances and ranks the view id "KeyframesView" as a best match. It
 * also accepts a control for that id only when the control is a ViewKeyframeControl.
 */
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	class ViewKeyframeControlFactory : IClipControlFactory
	{
		public MvRanking GetRanking(string viewId)
		{
			if (viewId == "KeyframesView")
			{
				return MvRanking.MvRankingForBestMatch;
			}

			return MvRanking.MvRankingForFrameworkElement;
		}

		public bool IsControlMatchViewId(object control, string viewId)
		{
			if (control is ViewKeyframeControl && viewId == "KeyframesView")
			{
				return true;
			}

			return false;
		}
	
		public ITimelineClipControl Create()
		{
			return new ViewKeyframeControl();
		}
	}
}
