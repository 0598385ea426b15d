/*
 * Draws one bar per path on the keyframe timeline, where a path is the set of keyframes that share
 * a PathID other than -1. RefreshItems first lets the base class refresh the keyframes. It then
 * finds each path's first and last keyframe and places a TimelineItem spanning those two times in
 * pathTimeline, reusing existing bars by position and trimming the rest. Each bar carries its path
 * ID and its first keyframe's interpolation as attached properties. The context menu handlers read
 * these to enable entries and to route ease commands to the ExtendedParameterValueProperty in
 * DataContext. A small UserControl fills its area with one solid brush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;

namespace Braveren.RenroTia.EditorComponents.Util
{
	/// <summary>   Path keyframe control. </summary>
	public partial class PathKeyframeControl : KeyframeControlBase
	{
		/// <summary>
		/// Attached to each bar so menu handlers can recover which path it draws; the default -1 is
		/// the same value GetPathIds treats as no path.
		/// </summary>
		public static readonly DependencyProperty PathIDProperty =
			DependencyProperty.RegisterAttached("PathID", typeof(int), typeof(PathKeyframeControl), new PropertyMetadata(-1));

		/// <summary>
		/// Attached to each bar with the interpolation of the path's first keyframe;
		/// ContextMenu_Opened reads it to decide which ease entry is enabled.
		/// </summary>
		public static readonly DependencyProperty TimeInterpolationProperty =
			DependencyProperty.RegisterAttached("TimeInterpolation", typeof(TimeInterpolation), typeof(PathKeyframeControl), new PropertyMetadata(TimeInterpolation.linear));

		/// <summary>
		/// Default constructor.
		/// </summary>
		public PathKeyframeControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Handler for when the control has finished being loaded.
		/// </summary>
		/// <param name="sender">Sender object.</param>
		/// <param name="e">Event Arguments.</param>
		protected override void OnLoaded(object sender, RoutedEventArgs e)
		{
			base.OnLoaded(sender, e);
		}

		/// <summary>
		/// Handler for when the list of items is updated.
		/// </summary>
		/// <param name="checkPasteStage">If true, check for paste stage keyframe.</param>
		protected override void RefreshItems(bool checkPasteStage)
		{
			base.RefreshItems(checkPasteStage);

			// Path IDs come in the order their first keyframe appears, so the Nth bar in
			// pathTimeline belongs to the Nth path with a span.
			List<int> pathIds = GetPathIds();
			int index = 0;
			foreach (int pathId in pathIds)
			{
				int startIndex, endIndex;
				// A path with a single keyframe has no span and gets no bar, so index does not
				// advance for it.
				if (GetPathKeyframeIndex(pathId, out startIndex, out endIndex))
				{
					double startTime = Keyframes[startIndex].Time;
					double endTime = Keyframes[endIndex].Time;

					// Duration is the span from first to last keyframe: keyframes at 2.0 and 5.5
					// give a bar starting at 2.0 and lasting 3.5.
					AddPath(startTime, endTime - startTime, pathId, Keyframes[startIndex].TI, ref index);
				}
			}
			// Trims bars left from an earlier refresh. The bound is the count of bars drawn in
			// this refresh.
			while (pathTimeline.Children.Count > index)
			{
				pathTimeline.Children.RemoveAt(index);
			}
		}

		/// <summary>
		/// Fills slot index of pathTimeline: a TimelineItem already there is updated in place,
		/// otherwise a new bar is appended; index advances by one either way, so the caller's trim
		/// keeps the bars placed in this refresh.
		/// </summary>
		private void AddPath(double start, double duration, int pathId, TimeInterpolation ti, ref int index)
		{
			bool isChildAdded = false;

			// Runs at most once; every path through the body ends in break, so it acts as a
			// guarded if.
			while (pathTimeline.Children.Count > index)
			{
				TimelineItem timelineItem = pathTimeline.Children[index] as TimelineItem;

				if (timelineItem == null)
					break;

				double value = (double)timelineItem.GetValue(TimelinePanel.StartTimeProperty);
				if (value != start)
				{
					timelineItem.SetValue(TimelinePanel.StartTimeProperty, start);
				}

				value = (double)timelineItem.GetValue(TimelinePanel.DurationProperty);
				if (value != duration)
				{
					timelineItem.SetValue(TimelinePanel.DurationProperty, duration);
				}

				SetPathID(timelineItem, pathId);
				SetTimeInterpolation(timelineItem, ti);

				isChildAdded = true;
				break;
			}

			if (!isChildAdded)
			{
				TimelineItem timelineItem = new TimelineItem();
				
				timelineItem.SetValue(TimelinePanel.DurationProperty, duration);
				timelineItem.SetValue(TimelinePanel.StartTimeProperty, start);
				// Relative duration makes TimelinePanel size the bar from its time span rather
				// than from pixels.
				timelineItem.SetValue(TimelinePanel.DurationTypeProperty, DurationTypeEnum.RelativeDuration);
				SetPathID(timelineItem, pathId);
				SetTimeInterpolation(timelineItem, ti);

				// With thumbs hidden and AllowMove false, TimelinePanel ignores drags on path
				// bars, so their span only follows the keyframes.
				timelineItem.IsLeftThumbVisible = false;
				timelineItem.IsRightThumbVisible = false;
				timelineItem.AllowMove = false;
				timelineItem.IsHighlighted = false;

				System.Windows.Controls.Button btn = new System.Windows.Controls.Button();
				btn.Style = FindResource("PathButton_Style") as System.Windows.Style;
				// The button's DataContext is the bar, so bindings in PathButton_Style resolve
				// against the bar and its attached values.
				btn.DataContext = timelineItem;
				timelineItem.Content = btn;

				pathTimeline.Children.Add(timelineItem);
			}

			index++;
		}

		private void Ease_Click(object sender, RoutedEventArgs e)
		{
			MenuItem item = sender as MenuItem;
			if (item == null)
				return;

			ExtendedParameterValueProperty evp = DataContext as ExtendedParameterValueProperty;
			if (evp == null)
				return;

			// A null or non-DependencyObject DataContext gives path ID -1 through GetPathID.
			int pathID = GetPathID(item.DataContext as DependencyObject);
			if (item.Name == "addEaseIn" || item.Name == "addEaseOut")
			{
				// do nothing
			}
			else
			{
				if (item.Name == "addEase")
				{
					evp.AddEase(pathID);
				}
				else if (item.Name == "editEase")
				{
					evp.EditEase(pathID);
				}
			}
		}

		private void ContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			ContextMenu menu = sender as ContextMenu;
			if (menu == null)
				return;

			DependencyObject dependancyObject = menu.DataContext as DependencyObject;
			if (dependancyObject == null)
				return;

			int pathID = GetPathID(dependancyObject);
			TimeInterpolation ti = GetTimeInterpolation(dependancyObject);

			// Exactly one of the two entries is enabled: {0,0} unless the path uses
			// TimeInterpolation_Freeze, and {0,1} only when it does.
			ContextMenuHelper.SetContextMenuEnabled(menu, new List<int> { 0, 0 }, ti != TimeInterpolation.TimeInterpolation_Freeze);
			ContextMenuHelper.SetContextMenuEnabled(menu, new List<int> { 0, 1 }, ti == TimeInterpolation.TimeInterpolation_Freeze);
		}

		private List<int> GetPathIds()
		{
			List<int> pathIds = new List<int>();
			// Keeps first-seen order and skips duplicates with a linear Contains, so cost grows
			// with keyframe count times path count.
			foreach (KeyframeControlItem item in Keyframes)
			{
				if (item.PathID != -1 && !pathIds.Contains(item.PathID))
				{
					pathIds.Add(item.PathID);
				}
			}

			return pathIds;
		}

		/// <summary>
		/// Finds the first and last keyframe carrying pathId: matches at indices 1, 4 and 6 give
		/// start 1 and end 6. With one match end stays -1, and with none both stay -1, so the
		/// result is true only for two or more matches.
		/// </summary>
		private bool GetPathKeyframeIndex(int pathId, out int startIndex, out int endIndex)
		{
			startIndex = endIndex = -1;

			for (int i = 0; i < Keyframes.Count; i++)
			{
				if (Keyframes[i].PathID == pathId)
				{
					if (startIndex == -1)
					{
						startIndex = i;
					}
					else
						endIndex = i;
				}
			}

			return endIndex > startIndex;
		}

		/// <summary>
        /// Dependency property to get the path ID.
        /// </summary>
        public static int GetPathID(DependencyObject obj)
        {
            // A null object reads as -1, the no-path value.
            return (obj == null) ? -1 : (int)obj.GetValue(PathIDProperty);
        }

        /// <summary>
        /// Dependancy property to set the path ID.
        /// </summary>
        public static void SetPathID(DependencyObject obj, int value)
        {
            obj.SetValue(PathIDProperty, value);
        }

		public static TimeInterpolation GetTimeInterpolation(DependencyObject obj)
		{
			// A null object reads as linear, the registered default.
			return (obj == null) ? TimeInterpolation.linear : (TimeInterpolation)obj.GetValue(TimeInterpolationProperty);
		}

		public static void SetTimeInterpolation(DependencyObject obj, TimeInterpolation value)
		{
			obj.SetValue(TimeInterpolationProperty, value);
		}
	}

	/// <summary>
	/// Paints its whole area with one solid brush, which is rebuilt on each size change and drawn
	/// beneath the base content.
	/// </summary>
	class PathKeyframe_PathControl : UserControl
	{
		private System.Windows.Media.Brush _brush;

		public PathKeyframe_PathControl()
		{
			this.SizeChanged += PathKeyframe_PathControl_SizeChanged;
		}

		private void PathKeyframe_PathControl_SizeChanged(Object sender, SizeChangedEventArgs e)
		{
			_brush = GetRectBrush(this.ActualWidth);
			// InvalidateVisual is needed because replacing the brush alone does not cause OnRender
			// to run again.
			this.InvalidateVisual();
		}

		/// <summary>   Executes the render action. </summary>
		/// <param name="drawingContext">   Context for the drawing. </param>
		protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
		{
			if (_brush != null)
			{
				drawingContext.DrawRectangle(_brush, null, new Rect(0, 0, this.ActualWidth, this.ActualHeight));
			}

			base.OnRender(drawingContext);
		}

		private System.Windows.Media.Brush GetRectBrush(double width)
		{
			return new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 2, 167, 240));
		}
	}
}
