/*
 * A timeline navigator: clicking a track selects the clip at the clicked time, and holding the
 * left button pages the visible range toward the pointer until the button is released. The nested
 * ScrollBarImplementation watches mouse events on the control and keeps a three-state scroll
 * state. It drives a DispatcherTimer that repeatedly calls DoMoveView, first after a delay and
 * then at a repeat interval, both taken from the system keyboard settings. The control turns each
 * reported pointer position into a destination time in _moveViewDestination, which DoMoveView
 * reads on every tick.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Interaction logic for BasicNavigatorControl.xaml
	/// </summary>
	public partial class BasicNavigatorControl : BasicSelectionControl, IBasicControlInfo
	{
		/// <summary>
		/// When false, trackTreeGrid_MouseDown ignores clicks entirely.
		/// </summary>
		public static readonly DependencyProperty CanSelectProperty = DependencyProperty.Register(
			"CanSelect",
			typeof(bool),
			typeof(BasicNavigatorControl),
			new UIPropertyMetadata(true));

		/// <summary>
		/// Gets or sets whether the user can select clips by clicking in EditorComponentsNgcx.
		/// <para>Default: true.</para>
		/// </summary>
		/// <value>
		/// true if the user can select clips; otherwise false.
		/// </value>
		public bool CanSelect
		{
			get { return (bool)GetValue(CanSelectProperty); }
			set { SetValue(CanSelectProperty, value); }
		}
		/// <summary>
		/// When false, DoMoveView does nothing, but press-and-hold still runs the timer and state
		/// changes.
		/// </summary>
		public static readonly DependencyProperty CanMoveViewProperty = DependencyProperty.Register(
			"CanMoveView",
			typeof(bool),
			typeof(BasicNavigatorControl),
			new UIPropertyMetadata(true));

		/// <summary>
		/// Gets or sets whether the user can move the visible range of the timeline by clicking in EditorComponentsNgcx.
		/// <para>Default: true.</para>
		/// </summary>
		/// <value>
		/// true if the user can move the visible range; otherwise false.
		/// </value>
		public bool CanMoveView
		{
			get { return (bool)GetValue(CanMoveViewProperty); }
			set { SetValue(CanMoveViewProperty, value); }
		}
		public class ScrollBarImplementation
		{
			/// <summary>
			/// Scrolling means the button is held over the element, ScrollingSuspended means the
			/// pointer left the element, and NotScrolling follows a release or entering with the
			/// button up.
			/// </summary>
			public enum ScrollBarStates
			{
				NotScrolling,
				ScrollingSuspended,
				Scrolling,
			}

			public event Action StateChanged;
			private void NotifyStateChanged()
			{
				if (StateChanged != null)
					StateChanged();
			}

			public event Action<MouseEventArgs> ScrollDestinationChanged;
			private void NotifyScrollDestinationChanged(MouseEventArgs e)
			{
				if (ScrollDestinationChanged != null)
					ScrollDestinationChanged(e);
			}

			public TimeSpan Interval { get; set; }
			public TimeSpan Delay { get; set; }

			private ScrollBarStates _state = ScrollBarStates.NotScrolling;
			/// <summary>
			/// StateChanged is raised only when the value actually differs.
			/// </summary>
			public ScrollBarStates State
			{
				get { return _state; }
				set
				{
					if (_state != value)
					{
						_state = value;
						NotifyStateChanged();
					}
				}
			}


			/// <summary>
			/// Maps KeyboardDelay 0..3 to 250..1000 ms, for example 1 gives 500 ms; out-of-range
			/// values count as 0, giving 250 ms.
			/// </summary>
			private static int getKeyboardDelay()
			{
				int delay = SystemParameters.KeyboardDelay;
				if (delay < 0 || delay > 3)
					delay = 0;
				return (delay + 1) * 250;
			}

			/// <summary>
			/// Maps KeyboardSpeed 0..31 linearly and inversely onto 400..33 ms with integer
			/// division; 15 gives 16*367/31 = 189, plus 33 = 222 ms, and out-of-range values count
			/// as 31, giving 33 ms.
			/// </summary>
			private static int getKeyboardSpeed()
			{
				int speed = SystemParameters.KeyboardSpeed;
				if (speed < 0 || speed > 31)
					speed = 31;
				return ((31 - speed) * (400 - 33)) / 31 + 33;
			}

			public ScrollBarImplementation(FrameworkElement element, Action scrollTickAction)
			{
				_element = element;
				_scrollAction = scrollTickAction;

				AttachToElement();
				InitTimer();
			}

			FrameworkElement _element;
			Action _scrollAction;
			DispatcherTimer _scrollTimer;

			/// <summary>
			/// The first tick after a press waits Delay; later ticks use Interval. A tick outside
			/// Scrolling disables the timer and restores Delay, so the next press again waits the
			/// initial delay.
			/// </summary>
			void scrollTimerTick(object sender, EventArgs e)
			{
				switch (State)
				{
					case ScrollBarStates.NotScrolling:
					case ScrollBarStates.ScrollingSuspended:
						// should not happen
						_scrollTimer.IsEnabled = false;
						_scrollTimer.Interval = Delay;
						break;
					case ScrollBarStates.Scrolling:
						_scrollAction();
						_scrollTimer.Interval = Interval;
						break;
				}
			}

			private void InitTimer()
			{
				Delay = new TimeSpan(0, 0, 0, 0, getKeyboardDelay());
				Interval = new TimeSpan(0, 0, 0, 0, getKeyboardSpeed());

				_scrollTimer = new DispatcherTimer(Delay, DispatcherPriority.Normal, scrollTimerTick, _element.Dispatcher);
			}

			private void AttachToElement()
			{
				_element.MouseLeftButtonDown += element_MouseLeftButtonDown;
				_element.MouseMove += element_MouseMove;
				_element.MouseEnter += element_MouseEnter;
				_element.MouseLeave += element_MouseLeave;
				_element.Loaded += new RoutedEventHandler(element_Loaded);
			}

			/// <summary>
			/// The window is looked up before _element is cleared, because removing the
			/// window-level mouse-up handler needs the element.
			/// </summary>
			private void DetachFromElement()
			{
				//clear all event handlers
				this.StateChanged = null;
				this.ScrollDestinationChanged = null;

				//stop timer
				_scrollTimer.IsEnabled = false;
				_scrollAction = null;

				if (_element != null)
				{
					_element.MouseLeftButtonDown -= element_MouseLeftButtonDown;
					_element.MouseMove -= element_MouseMove;
					_element.MouseEnter -= element_MouseEnter;
					_element.MouseLeave -= element_MouseLeave;

					_element.Loaded -= element_Loaded;

					Window win = Window.GetWindow(_element);
					if (win != null)
					{
						win.RemoveHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnGlobalLeftMouseUp));
					}
				}

				_element = null;
			}

			public void Shutdown()
			{
				DetachFromElement();
			}

			/// <summary>
			/// The handler is registered on the hosting Window with handledEventsToo, so a release
			/// anywhere in the window ends scrolling, even if another control handled it.
			/// </summary>
			void element_Loaded(object sender, RoutedEventArgs e)
			{
				Window win = Window.GetWindow(_element);
				if (win != null)
				{
					win.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnGlobalLeftMouseUp), true /* handledEventsToo */);
				}
			}

			/// <summary>
			/// Finds a descendant of the event source with the element's Name and hit-tests it at
			/// the pointer position; returns false if no such child is found.
			/// </summary>
			private bool isMouseOver(MouseEventArgs e)
			{
				FrameworkElement fe = VisualTree.FindChild(e.Source as DependencyObject, _element.Name);

				if (fe != null)
				{
					if (VisualTreeHelper.HitTest(fe, e.GetPosition(fe)) != null)
						return true;
				}

				return false;
			}

			/// <summary>
			/// The destination is reported before the first _scrollAction call, so the immediate
			/// move already targets the clicked point; the timer then supplies the repeats.
			/// </summary>
			void element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
			{
				NotifyScrollDestinationChanged(e);
				_scrollAction();
				this.State = ScrollBarStates.Scrolling;
				_scrollTimer.IsEnabled = true;
			}

			void OnGlobalLeftMouseUp(object sender, MouseButtonEventArgs e)
			{
				this.State = ScrollBarStates.NotScrolling;
			}

			/// <summary>
			/// Only updates the target while Scrolling, so hovering never changes where the view
			/// moves.
			/// </summary>
			void element_MouseMove(object sender, MouseEventArgs e)
			{
				if (this.State == ScrollBarStates.Scrolling)
					NotifyScrollDestinationChanged(e);
			}

			/// <summary>
			/// Entering with the button held resumes a suspended scroll and re-enables the timer,
			/// which may have disabled itself on a tick while suspended.
			/// </summary>
			void element_MouseEnter(object sender, MouseEventArgs e)
			{
				// without mousebutton pressed
				if (e.LeftButton != MouseButtonState.Pressed)
				{
					this.State = ScrollBarStates.NotScrolling;
				}
				// enter again to continue
				else if (this.State == ScrollBarStates.ScrollingSuspended)
				{
					this.State = ScrollBarStates.Scrolling;
					_scrollTimer.IsEnabled = true;
				}
			}

			/// <summary>
			/// This sets ScrollingSuspended even when no scroll was active; the next enter with the
			/// button up resets it.
			/// </summary>
			void element_MouseLeave(object sender, MouseEventArgs e)
			{
				if (isMouseOver(e))
					return;
				this.State = ScrollBarStates.ScrollingSuspended;
			}

		}

		ScrollBarImplementation _scrollingImpl;


		/// <summary>
		/// NaN until the first press reports a position; DoMoveView skips while it is NaN.
		/// </summary>
		double _moveViewDestination = Double.NaN;
		public BasicNavigatorControl()
		{
			this.InitializeComponent();
			_scrollingImpl = new ScrollBarImplementation(this, DoMoveView);
			_scrollingImpl.ScrollDestinationChanged += OnScrollDestinationChanged;
		}

		/// <summary>
		/// Hit-tests the grid at the pointer and walks up the visual tree to the enclosing
		/// BasicTrackControl; returns null when nothing is hit or the hit is outside any track.
		/// </summary>
		private BasicTrackControl GetTrackControlUnderMouse(MouseEventArgs e)
		{
			Point point = e.GetPosition(trackTreeGrid);
			HitTestResult result = VisualTreeHelper.HitTest(trackTreeGrid, point);
			if (result == null)
				return null;

			return VisualTree.FindAssignableParent<BasicTrackControl>(result.VisualHit);
		}

		/// <summary>
		/// On failure trackIndex is 0, which is also a valid index, so callers must check the
		/// return value.
		/// </summary>
		private bool GetTrackIndexUnderMouse(MouseEventArgs e, out uint trackIndex)
		{
			trackIndex = 0;
			BasicTrackControl tc = GetTrackControlUnderMouse(e);
			if (tc != null)
			{
				trackIndex = tc.TrackStructure.TrackIndex;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Maps x linearly across the grid width; for example, with width 500, NavigatorTimespan
		/// 100, NavigatorStartTime 20 and x 250, the result is 20 + 0.2*250 = 70. A zero width
		/// returns 0.0 instead of dividing.
		/// </summary>
		public override double GetTimeFromX(double x)
		{
			double width = this.trackTreeGrid.ActualWidth;
			if (width > 0.0)
			{
				double dataInPixel = NavigatorTimespan / width;

				return NavigatorStartTime + (dataInPixel * x);
			}
			else
			{
				return 0.0;
			}
		}


		private void OnScrollDestinationChanged(MouseEventArgs e)
		{
			Point position = e.GetPosition(trackTreeGrid);

			_moveViewDestination = GetTimeFromX(position.X);
		}

		/// <summary>
		/// Shifts the window by one visible span toward the destination and then centers the
		/// scrubber. For example, with visible 40–60, TimelineEnd 70 and destination 65,
		/// VisibleStartTime becomes min(60, 50) = 50 and the scrubber becomes 60. A destination
		/// already inside the window only re-centers the scrubber.
		/// </summary>
		private void DoMoveView()
		{
			if (CanMoveView && !Double.IsNaN(_moveViewDestination))
			{
				if (VisibleEndTime < _moveViewDestination)
				{
					VisibleStartTime = Math.Min(VisibleStartTime + VisibleTimespan,
						SequenceModel.TimelineEnd - VisibleTimespan);
				}
				else if (_moveViewDestination < VisibleStartTime)
				{
					VisibleStartTime = Math.Max(VisibleStartTime - VisibleTimespan, SequenceModel.TimelineStart);
				}
				// In old editor, the scrubber is something different than the 
				// current time in playmodel. So if the user clicks in the navigator, first the selection
				// is changed, which would also change the scrubber, so the subsequent jump would not be made.
				SequenceModel.IsScrubbing = true;
				ScrubberTime = VisibleStartTime + (VisibleTimespan / 2.0);
				SequenceModel.IsScrubbing = false;
			}
		}

		private void trackTreeGrid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (CanSelect)
			{
				Point position = e.GetPosition(trackTreeGrid);
				double time = GetTimeFromX(position.X);

				uint trackIndex;
				if (GetTrackIndexUnderMouse(e, out trackIndex))
				{
					// find segment and select it.
					// if select was successfull, also select backing object

					// It should be enough to select the first clip intersecting with the given timerange.
					// (actually in makeselectionabsolute one should be enough)
					uint selectBegin;
					uint selectEnd;
					// Querying a zero-width range at the clicked time yields the clip index range
					// on that track; selectEnd minus selectBegin is zero when no clip lies there.
					Sequence.GetRange(trackIndex, time, time, out selectBegin, out selectEnd);

					SequenceModel.DoEditAction(EditActions.Select, EditActionType.Perform,
						new EditActionParameterSelect(trackIndex, trackIndex, time, time, SelectionType.Exclusive, true));

					// Only when a clip was found are the model, scrubber and view updated and the
					// event marked handled.
					if (selectEnd - selectBegin > 0)
					{
						// signal EditorComponentsNgcx
						(DataContext as INavigatorModel).OnEditingObjectChanged(trackIndex, selectBegin);

						// In old Editor the scrubber is something different than the current time in playmodel.
						SequenceModel.IsScrubbing = true;
						// Moves the scrubber to the first found clip's RecIn, and MoveView then
						// brings that time into view.
						ScrubberTime = Sequence.GetTrack(trackIndex).GetRecIn(selectBegin);
						SequenceModel.IsScrubbing = false;

						(SequenceModel as TimelineModel).MoveView(ScrubberTime);

						e.Handled = true;
					}
				}
			}
		}

		/// <summary>
		/// Refreshes the items of the first PassiveTreeView descendant; does nothing if none
		/// exists.
		/// </summary>
		public void Refresh()
		{
			PassiveTreeView pt = this.FindChild<PassiveTreeView>();
			if (pt != null)
				pt.Items.Refresh();
		}
	}
}
