/*
 * Lays out timeline items horizontally by time. Each child carries attached StartTime, Duration
 * and DurationType values, and the panel maps them to pixels against the window set by
 * VisibleStartTime and VisibleTimespan, collapsing children outside it. It also turns mouse input
 * on TimelineItem children into change events: dragging the body reports a new start, and dragging
 * a thumb reports a new duration, or a new start and duration. The panel does not write these
 * values back itself; subscribers decide what to apply. Drag state lives in fields shared by all
 * children and set when a gesture starts, so one gesture is tracked at a time.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Util
{
	public class TimelinePanel : Panel
	{
		/// <summary>
		/// AffectsParentMeasure means setting any of these three values on a child re-runs this
		/// panel's measure and arrange.
		/// </summary>
		public static readonly DependencyProperty DurationTypeProperty =
			DependencyProperty.RegisterAttached("DurationType", typeof(DurationTypeEnum), typeof(TimelinePanel),
				new FrameworkPropertyMetadata(DurationTypeEnum.RelativeDuration, FrameworkPropertyMetadataOptions.AffectsParentMeasure));
		
		public static readonly DependencyProperty DurationProperty =
			DependencyProperty.RegisterAttached("Duration", typeof(double), typeof(TimelinePanel),
				new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

		public static readonly DependencyProperty StartTimeProperty =
			DependencyProperty.RegisterAttached("StartTime", typeof(double), typeof(TimelinePanel),
				new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsParentMeasure));

		public static DurationTypeEnum GetDurationType(DependencyObject obj)
		{
			return (DurationTypeEnum)obj.GetValue(TimelinePanel.DurationTypeProperty);
		}

		public static void SetDurationType(DependencyObject obj, DurationTypeEnum type)
		{
			obj.SetValue(TimelinePanel.DurationTypeProperty, type);
		}

		public static double GetDuration(DependencyObject obj)
		{
			return (double)obj.GetValue(TimelinePanel.DurationProperty);
		}

		public static void SetDuration(DependencyObject obj, double duration)
		{
			obj.SetValue(TimelinePanel.DurationProperty, duration);
		}

		public static double GetStartTime(DependencyObject obj)
		{
			return (double)obj.GetValue(TimelinePanel.StartTimeProperty);
		}

		public static void SetStartTime(DependencyObject obj, double start)
		{
			obj.SetValue(TimelinePanel.StartTimeProperty, start);
		}

		/// <summary>
		/// Moving the window only re-arranges. Changing its length (below) re-measures, because
		/// child widths depend on it.
		/// </summary>
		public static readonly DependencyProperty VisibleStartTimeProperty =
			DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(TimelinePanel),
				new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsArrange));

		public double VisibleStartTime
		{
			get { return (double)GetValue(VisibleStartTimeProperty); }
			set { SetValue(VisibleStartTimeProperty, value); }
		}

		public static readonly DependencyProperty VisibleTimespanProperty =
			DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(TimelinePanel),
				new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsMeasure));

		public double VisibleTimespan
		{
			get { return (double)GetValue(VisibleTimespanProperty); }
			set { SetValue(VisibleTimespanProperty, value); }
		}

		public event PreChangedHandler PreChangedEvent;
		public event StartChangedHandler StartChangedEvent;
		public event DurationChangedHandler DurationChangedEvent;
		public event StartAndDurationChangedHandler StartAndDurationChangedEvent;

		/// <summary>
		/// Shared by the handlers: the mouse-down X and original start serve body drags; the drag
		/// start X, original start and original duration serve thumb drags.
		/// </summary>
		private double _mouseDownPosX = 0;
		private double _origStart = 0;
		private double _dragStartPos = 0;
		private double _origDur = 0;

		/// <summary>
		/// Example: with VisibleStartTime 2, VisibleTimespan 10 and width 500, time 4 maps to x
		/// 100, and times before the window give a negative x. A timespan of zero or less gives 0.
		/// </summary>
		public double GetXFromTime(double time, double dWidth)
		{
			if (VisibleTimespan > 0)
			{
				return (time - VisibleStartTime) / VisibleTimespan * dWidth;
			}
			return 0;
		}

		/// <summary>
		/// Inverse of GetXFromTime: x 100 gives 2 + 100 * 10 / 500 = 4 at the example scale. A
		/// width of zero or less returns 0 instead of dividing by zero.
		/// </summary>
		public double GetTimeFromX(double x, double dWidth)
		{
			if (dWidth > 0)
			{
				double time = VisibleStartTime + x * VisibleTimespan / dWidth;
				return time;
			}
			return 0;
		}

		/// <summary>
		/// A length of 3 at the example scale is 150 px; a length or timespan of zero or less gives
		/// 0.
		/// </summary>
		internal double GetWidthFromTimelength(double time, double dWidth)
		{
			if (VisibleTimespan > 0 && time > 0)
			{
				return Math.Max(0, time / VisibleTimespan * dWidth);
			}
			return 0;
		}

		public TimelinePanel()
		{
			
		}

		/// <summary>
		/// Handlers are attached when an item enters the panel and detached when it leaves, so
		/// removed items stop raising panel events. RemoveHandler works with a fresh delegate
		/// because delegates compare equal by target and method.
		/// </summary>
		protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
		{
			base.OnVisualChildrenChanged(visualAdded, visualRemoved);

			if (visualAdded is TimelineItem)
			{
				TimelineItem timelineItem = visualAdded as TimelineItem;
				timelineItem.MouseLeftButtonDown += OnMouseLeftButtonDown;
				timelineItem.MouseMove += OnMouseMove;
				timelineItem.MouseLeftButtonUp += OnMouseLeftButtonUp;

				timelineItem.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(OnThumbDragStart));
				timelineItem.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnThumbDragDelta));
				timelineItem.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnThumbDragCompleted));
			}

			if (visualRemoved is TimelineItem)
			{
				TimelineItem timelineItem = visualRemoved as TimelineItem;
				timelineItem.MouseLeftButtonDown -= OnMouseLeftButtonDown;
				timelineItem.MouseMove -= OnMouseMove;
				timelineItem.MouseLeftButtonUp -= OnMouseLeftButtonUp;

				timelineItem.RemoveHandler(Thumb.DragStartedEvent, new DragStartedEventHandler(OnThumbDragStart));
				timelineItem.RemoveHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnThumbDragDelta));
				timelineItem.RemoveHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(OnThumbDragCompleted));
			}
		}

		private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Reject non-timelineItem senders
			TimelineItem timelineItem = sender as TimelineItem;
			if (timelineItem == null)
				return;
			if (!timelineItem.AllowMove)
				return;

			// The drag cursor is read from the ClosedHandCursor application resource through
			// CursorHelper.
			this.Cursor = (Application.Current.FindResource("ClosedHandCursor") as CursorHelper).Cursor;

			_mouseDownPosX = e.GetPosition(this).X;
			_origStart = TimelinePanel.GetStartTime(timelineItem);


			// Capture keeps move and up events coming to this item after the pointer leaves it;
			// the IsMouseCaptured checks in those handlers depend on this.
			timelineItem.CaptureMouse();
			e.Handled = true;

			if (PreChangedEvent != null)
			{
				PreChangedEvent(timelineItem);
			}
		}

		private void OnMouseMove(object sender, MouseEventArgs e)
		{
			// Reject non-timelineItem senders
			TimelineItem timelineItem = sender as TimelineItem;
			if (timelineItem == null)
				return;
			if (!timelineItem.AllowMove)
				return;
			if (!timelineItem.IsMouseCaptured)
				return;

			double posX = e.GetPosition(this).X;
			double diff = posX - _mouseDownPosX;
			// No event is raised until the pointer has moved horizontally.
			if (diff == 0)
			{
				return;
			}
			// Pixels convert to time at the panel's scale: width 500, timespan 10 and a 50 px drag
			// give delta 1.0, so start 2.0 becomes 3.0. The final true marks an in-progress
			// change.
			double delta = diff / this.ActualWidth * this.VisibleTimespan;
			double newStart = _origStart + delta;
			if (StartChangedEvent != null)
			{
				StartChangedEvent(timelineItem, newStart, delta, true);
			}
		}

		private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Reject non-timelineItem senders
			TimelineItem timelineItem = sender as TimelineItem;
			if (timelineItem == null)
				return;
			if (!timelineItem.AllowMove)
				return;
			if (!timelineItem.IsMouseCaptured)
				return;

			this.Cursor = Cursors.Arrow;

			double posX = e.GetPosition(this).X;
			double diff = posX - _mouseDownPosX;

			// Released before the event is raised, so later moves are ignored by the
			// IsMouseCaptured guard.
			timelineItem.ReleaseMouseCapture();
			e.Handled = true;

			double delta = diff / this.ActualWidth * this.VisibleTimespan;
			double newStart = _origStart + delta;
			if (StartChangedEvent != null)
			{
				// Raised even for a zero move; false marks this as the final value of the drag.
				StartChangedEvent(timelineItem, newStart, delta, false);
			}
		}

		private void OnThumbDragStart(object sender, DragStartedEventArgs e)
		{
			// Reject non-timelineItem senders
			TimelineItem timelineItem = sender as TimelineItem;
			if (timelineItem == null)
				return;

			// Reject non-thumb original source
			Thumb thumb = e.OriginalSource as Thumb;
			if (thumb == null)
				return;

			// The start position is the mouse X relative to the panel, in the same coordinates
			// GetClippedMouseXPos returns during the drag.
			_dragStartPos = Mouse.GetPosition(this).X;

			_origStart = TimelinePanel.GetStartTime(timelineItem);
			_origDur = TimelinePanel.GetDuration(timelineItem);

			if (PreChangedEvent != null)
			{
				PreChangedEvent(timelineItem);
			}
		}

		/// <summary>
		/// Clamps X into [0, limitX - 1], where limitX is the panel width minus 2 plus half the
		/// thumb width. For example, width 500 and an 8 px thumb give limit 502, so 510 becomes 501
		/// and -5 becomes 0.
		/// </summary>
		private double GetClippedMouseXPos(Thumb origSource)
		{
			double mousePosX = Mouse.GetPosition(this).X;
			double limitX = this.ActualWidth - 2;
			if (origSource != null)
			{
				limitX += origSource.ActualWidth / 2;
			}
			if (mousePosX < 0)
			{
				mousePosX = 0;
			}
			else if (mousePosX >= limitX)
			{
				mousePosX = limitX - 1;
			}
			return mousePosX;
		}

		private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
		{
			// Reject non-timelineItem senders
			TimelineItem timelineItem = sender as TimelineItem;
			if (timelineItem == null)
				return;

			// Reject non-thumb original source
			Thumb thumb = e.OriginalSource as Thumb;
			if (thumb == null)
				return;

			bool isLeftThumb = timelineItem.IsLeftThumb(thumb);

			double mousePosX = GetClippedMouseXPos(thumb);
			double diff = mousePosX - _dragStartPos;
			double delta = diff / this.ActualWidth * this.VisibleTimespan;

			// The left thumb moves the start and shrinks the duration by the same delta so the end
			// stays put: start 2, duration 3 and delta 0.5 give start 2.5 and duration 2.5, with
			// the end still at 5. The right thumb changes only the duration.
			if (isLeftThumb)
			{
				double newDur = _origDur - delta;
				double newStart = _origStart + delta;

				if (StartAndDurationChangedEvent != null)
				{
					StartAndDurationChangedEvent(timelineItem, delta, newStart, newDur, true);
				}
			}
			else
			{
				double newDur = _origDur + delta;

				if (DurationChangedEvent != null)
				{
					DurationChangedEvent(timelineItem, delta, newDur, true);
				}
			}
		}

		private void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
		{
			bool isCanceled = e.Canceled;

			// Reject non-timelineItem senders
			TimelineItem timelineItem = sender as TimelineItem;
			if (timelineItem == null)
				return;

			// Reject non-thumb original source
			Thumb thumb = e.OriginalSource as Thumb;
			if (thumb == null)
				return;

			bool isLeftThumb = timelineItem.IsLeftThumb(thumb);

			// Recomputes delta from the final clipped position and reports it with false as the
			// closing value of the drag.
			double mousePosX = GetClippedMouseXPos(thumb);
			double diff = mousePosX - _dragStartPos;
			double delta = diff / this.ActualWidth * this.VisibleTimespan;

			if (isLeftThumb)
			{
				double newDur = _origDur - delta;
				double newStart = _origStart + delta;

				if (StartAndDurationChangedEvent != null)
				{
					StartAndDurationChangedEvent(timelineItem, delta, newStart, newDur, false);
				}
			}
			else
			{
				double newDur = _origDur + delta;

				if (DurationChangedEvent != null)
				{
					DurationChangedEvent(timelineItem, delta, newDur, false);
				}
			}
		}

		protected override Size MeasureOverride(Size availableSize)
		{ 
			base.MeasureOverride(availableSize);

			// An infinite width or height is replaced by 200 or 50, and that size is returned as
			// the desired size.
			if (Double.IsInfinity(availableSize.Width))
				availableSize.Width = 200;
			if (Double.IsInfinity(availableSize.Height))
				availableSize.Height = 50;

			foreach (UIElement child in this.InternalChildren)
			{
				double start;
				// Each attached value falls back to a default if reading it throws
				// InvalidOperationException.
				try
				{
					start = (double)child.GetValue(TimelinePanel.StartTimeProperty);
				}
				catch (InvalidOperationException)
				{
					start = 0;
				}

				DurationTypeEnum durationType;
				try
				{
					durationType = (DurationTypeEnum)child.GetValue(TimelinePanel.DurationTypeProperty);
				}
				catch (InvalidOperationException)
				{
					durationType = DurationTypeEnum.RelativeDuration;
				}

				double dur;
				try
				{
					dur = (double)child.GetValue(TimelinePanel.DurationProperty);
				}
				catch (InvalidOperationException)
				{
					dur = 0;
				}
				
				// A child is hidden if it ends before the window or starts more than 0.001 after
				// the window ends. With a window from 2 to 12, an item at 0 lasting 1.5 is
				// collapsed, and one starting at 12.0005 stays visible.
				if (start + dur < VisibleStartTime || start - (VisibleStartTime + VisibleTimespan) > 0.001)
				{
					child.Visibility = Visibility.Collapsed;
				}
				else
				{
					child.Visibility = Visibility.Visible;				
					// Relative durations are converted from time to pixels; any other type uses
					// the duration directly as a pixel width. Collapsed children are not measured.
					double childWidth = (durationType == DurationTypeEnum.RelativeDuration) ? GetWidthFromTimelength(dur, availableSize.Width) : dur;
					Size childAvailableSize = new Size(childWidth, availableSize.Height);
					child.Measure(childAvailableSize);
				}
			}

			return availableSize;
		}

		protected override Size ArrangeOverride(Size finalSize)
		{
			base.ArrangeOverride(finalSize);

			foreach (UIElement child in this.InternalChildren)
			{
				double start;
				try
				{
					start = (double)child.GetValue(TimelinePanel.StartTimeProperty);
				}
				catch (InvalidOperationException)
				{
					start = 0;
				}

				int durationType;
				try
				{
					// Read here as an integer with 0 as fallback; the value 1 is handled below.
					durationType = (int)child.GetValue(TimelinePanel.DurationTypeProperty);
				}
				catch (InvalidOperationException)
				{
					durationType = 0;
				}

				double dur;
				try
				{
					dur = (double)child.GetValue(TimelinePanel.DurationProperty);
				}
				catch (InvalidOperationException)
				{
					dur = 0;
				}
				
				if (start + dur < VisibleStartTime || start - (VisibleStartTime + VisibleTimespan) > 0.001)
				{
					child.Visibility = Visibility.Collapsed;
				}
				else
				{
					child.Visibility = Visibility.Visible;

					double x = GetXFromTime(start, finalSize.Width);
					double childWidth = GetWidthFromTimelength(dur, finalSize.Width);

					// For duration type 1 the child has a fixed pixel width centred on its start
					// point: start 4 at the example scale gives x 100, and duration 20 gives x 90
					// and width 20.
					if (durationType == 1)
					{
						x -= dur / 2;
						childWidth = dur;
					}

					// Every visible child spans the full panel height.
					Rect childRect = new Rect(new Point(x, 0), new Size(childWidth, finalSize.Height));
					child.Arrange(childRect);	
				}
			}

			return finalSize;
		}
	}
}
