/*
 * Presents a TimelineViewControl as a view and converts between timeline times and screen points
 * for it. Track header and track width routed events from the control are relayed through the
 * view's own events. When the model is a TimelineModel, its translate and mark-refresh requests
 * are answered here. SetConnectionRange stores a time range whose screen endpoints, while
 * connected, are recomputed on every layout pass of the inner timeline control and raised as
 * ConnectionStart and ConnectionEnd changes.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public class TimelineView : View, ITimelineView
	{
		public TimelineView(IModel model)
		{
            _userControl = new TimelineViewControl(model);
			_userControl.AddHandler(BasicTimelineControl.TrackHeaderWidthChangedEvent, new TrackWidthChangedEventHandler(OnTimelineTrackHeaderWidthChanged));
			_userControl.AddHandler(BasicTimelineControl.TrackWidthChangedEvent, new TrackWidthChangedEventHandler(OnTimelineTrackWidthChanged));
		}

        public override void Initialize(MVCInfo info)
        {
            base.Initialize(info);
            // Only the concrete TimelineModel is hooked, so other ITimelineModel implementations
            // get no translate or mark-refresh handlers and no refresh on resize.
            if (TimelineModel is TimelineModel)
            {
                (TimelineModel as TimelineModel).TranslateValueEvent += TranslateValue;
                (TimelineModel as TimelineModel).CanRefreshMarkEvent += CanRefreshMark;
                _userControl.basicTimelineControl.SizeChanged += OnSizeChanged;
            }
        }

        /// <summary>
        /// Each size change of the inner timeline control asks the model to refresh its in and out
        /// marks.
        /// </summary>
        void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if ((TimelineModel as TimelineModel) != null)
            {
                (this.TimelineModel as TimelineModel).RefreshMarkInOut();
            }
        }
        
        /// <summary>
        /// Model events are detached first, and Disconnect runs while _userControl is still set
        /// because it reaches into the control; base.Shutdown comes last.
        /// </summary>
        public override void Shutdown()
        {
            if (TimelineModel is TimelineModel)
            {
                (TimelineModel as TimelineModel).TranslateValueEvent -= TranslateValue;
                (this.TimelineModel as TimelineModel).CanRefreshMarkEvent -= CanRefreshMark;
            }

            if (_userControl != null)
            {
                Disconnect();
                _userControl.basicTimelineControl.SizeChanged -= OnSizeChanged;
                // New delegates over the same target and method compare equal, so these calls
                // remove the handlers added in the constructor.
                _userControl.RemoveHandler(BasicTimelineControl.TrackHeaderWidthChangedEvent, new TrackWidthChangedEventHandler(OnTimelineTrackHeaderWidthChanged));
                _userControl.RemoveHandler(BasicTimelineControl.TrackWidthChangedEvent, new TrackWidthChangedEventHandler(OnTimelineTrackWidthChanged));
                _userControl.Shutdown();
                _userControl.DataContext = null;
                _userControl = null;
            }

            base.Shutdown();
        }

		public string Description
        {
            get { return "Timeline View"; }
        }

        public override string ViewName
		{
            get { return "Timeline"; }
        }

        public override FrameworkElement UIElement
		{
            get { return _userControl; }
        }

        public override void CreateChildViews() { }

        /// <summary>
        /// Only the setter is overridden. It points the control's DataContext at the model for its
        /// bindings and gives a timeline model the control's Dispatcher as its UIDispatcher.
        /// </summary>
        public override IModel Model
        {
            set
            {
                base.Model = value;

                _userControl.DataContext = Model;

                if (TimelineModel != null)
                {
                    TimelineModel.UIDispatcher = _userControl.Dispatcher;
                }
            }
        }

		#region ITimelineView Members

		ITimelineModel TimelineModel
		{
            get { return Model as ITimelineModel; }
        }

		private void OnTimelineTrackHeaderWidthChanged(object sender, TrackWidthChangedEventArgs e)
		{
			if (TrackHeaderWidthChanged != null)
			{
				TrackHeaderWidthChanged(sender, e);
			}
		}

		private void OnTimelineTrackWidthChanged(object sender, TrackWidthChangedEventArgs e)
		{
			if (TrackWidthChanged != null)
			{
				TrackWidthChanged(sender, e);
			}
		}

		#endregion

		#region IViewRangeConnectionPin<MTime> Members

		public event TrackWidthChangedEventHandler TrackHeaderWidthChanged;

		public event TrackWidthChangedEventHandler TrackWidthChanged;

		/// <summary>
		/// Change notification is raised only when the point actually moves, so layout passes that
		/// leave it in place stay silent.
		/// </summary>
		public Point ConnectionStart
		{
			get
			{
				return _connectionStart;
			}
			private set
			{
				if (!_connectionStart.Equals(value))
				{
					_connectionStart = value;
					OnPropertyChanged("ConnectionStart");
				}
			}
		}

		public Point ConnectionEnd
		{
			get
			{
				return _connectionEnd;
			}
			private set
			{
				if (!_connectionEnd.Equals(value))
				{
					_connectionEnd = value;
					OnPropertyChanged("ConnectionEnd");
				}
			}
		}

		private void NotifyConnectionChanged()
		{
			ConnectionStart = TranslateValue(_connectionStartValue);
			ConnectionEnd = TranslateValue(_connectionEndValue);
		}

		/// <summary>
		/// Disconnect runs first so the layout handler is never attached twice.
		/// </summary>
		private void ConnectControl()
		{
			Disconnect();
            _isConnected = true;
			_userControl.basicTimelineControl.LayoutUpdated += OnTimelineControlLayoutUpdated;
		}

		public void Disconnect()
		{
            _isConnected = false;
			_userControl.basicTimelineControl.LayoutUpdated -= OnTimelineControlLayoutUpdated;
		}

		private void OnTimelineControlLayoutUpdated(object sender, EventArgs e)
		{
			NotifyConnectionChanged();
		}

		/// <summary>
		/// syncReadyCallback is never invoked.
		/// </summary>
		public bool CheckSyncReady( Action syncReadyCallback )
		{
			// Always synchronous for the timeline
			return true;
		}

		/// <summary>
		/// Scrolls the timeline so that value sits at screen point p. With value 10, p mapping to
		/// time 7 and a visible start of 5, p lies 2 after the start, so d is 8, and moving the
		/// start to 8 puts 10 under p.
		/// </summary>
		public void SyncValue(MTime value, Point p)
		{
			BasicScrollControl control = _userControl.basicTimelineControl;
            if (control.IsVisible)
            {
                if (TranslateValue(value).X != p.X)
                {
                    double d = value - (TranslatePoint(p) - control.VisibleStartTime);
                    // The scroll is applied when it moves the view back before the current start,
                    // or when the sequence runs past the visible end so there is room to move
                    // forward.
                    if ((control.VisibleStartTime > d) || (TimelineModel.SequenceEnd > control.VisibleEndTime))
                    {
                        control.VisibleStartTime = d;
                    }
                }
            }
            // The connection endpoints follow the scroll only while connected.
            if (_isConnected)
            {
                NotifyConnectionChanged();
            }
		}

		/// <summary>
		/// Connects on first use, then computes the endpoints at once instead of waiting for the
		/// next layout pass.
		/// </summary>
		public void SetConnectionRange(MTime startValue, MTime endValue)
		{
			_connectionStartValue = startValue;
			_connectionEndValue = endValue;
			if (!_isConnected)
			{
				ConnectControl();
			}
			NotifyConnectionChanged();
		}

        /// <summary>
        /// p is in screen coordinates, so it is mapped into the control first and then its X is
        /// turned into a time.
        /// </summary>
        MTime TranslatePoint(Point p)
        {
            BasicScrollControl control = _userControl.basicTimelineControl;
            return control.GetTimeFromX(control.PointFromScreen(p).X);
        }

        bool CanRefreshMark()
        {
            BasicScrollControl control = _userControl.basicTimelineControl;
            return control.IsVisible;
        }

		Point TranslateValue(MTime value)
		{
            bool bO;
			return TranslateValue(value, out bO);
		}

        /// <summary>
        /// A hidden control yields (0,0) with bOutOfView true. Otherwise bOutOfView is set when
        /// value lies outside the visible time range, yet a point is still returned. X is truncated
        /// to a whole pixel and Y is 0 before mapping to screen coordinates.
        /// </summary>
        public Point TranslateValue(MTime value, out bool bOutOfView)
        {
            bOutOfView = true;

            BasicScrollControl control = _userControl.basicTimelineControl;

            if (!control.IsVisible)
            {
                return new Point(0, 0);
            }

            bOutOfView = control.VisibleStartTime > value || control.VisibleEndTime < value;

            return control.PointToScreen(new Point(Math.Truncate(control.GetXFromTime(value)), 0));
        }
        #endregion

        /// <summary>
        /// The two MTime fields hold the range in time, the two Point fields hold its last computed
        /// screen points, and _isConnected records whether the layout handler is attached.
        /// </summary>
        private TimelineViewControl _userControl;
        private MTime _connectionStartValue;
        private MTime _connectionEndValue;
        private Point _connectionStart;
        private Point _connectionEnd;
        private bool _isConnected;
    }
}
