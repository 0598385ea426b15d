/*
 * Scrolls the timeline view by adding the AutoScroll value to the model's visible start time on a
 * 20 ms dispatcher timer. A non-zero AutoScroll starts the timer. Zero only raises a stop flag
 * that the next tick acts on, so one more tick runs before scrolling ends. Scrolling also ends on
 * its own when the start time stops changing or no timeline model is set.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class TimelineScrollControl : DependencyObject, IBasicControlScrollInfo
    {
        public TimelineScrollControl()
        {
            _autoScrollTimer = new DispatcherTimer();
            // Example: 20 ms gives 50 ticks a second, so an AutoScroll of 0.5 moves the start time
            // by 25 units per second.
            _autoScrollTimer.Interval = TimeSpan.FromMilliseconds(SCROLLTIMERINTERVALLMS);
            _autoScrollTimer.Tick += new EventHandler(OnAutoScrollTimerElapsed);
        }

        #region public SequenceModel SequenceModel Property

        public static readonly DependencyProperty SequenceModelProperty = DependencyProperty.Register("SequenceModel", typeof(SequenceModel), typeof(TimelineScrollControl));

        public SequenceModel SequenceModel
        {
            get { return (SequenceModel)GetValue(SequenceModelProperty); }
            set { SetValue(SequenceModelProperty, value); }
        }

        #endregion

        #region public bool ViewFollowScrubber Property

        public static readonly DependencyProperty ViewFollowScrubberProperty = DependencyProperty.Register("ViewFollowScrubber", typeof(bool), typeof(TimelineScrollControl),
            new UIPropertyMetadata(true));

        public bool ViewFollowScrubber
        {
            get { return (bool)GetValue(ViewFollowScrubberProperty); }
            set { SetValue(ViewFollowScrubberProperty, value); }
        }

        #endregion

        #region public double AutoScroll Property

        public static readonly DependencyProperty AutoScrollProperty = DependencyProperty.Register("AutoScroll", typeof(double), typeof(TimelineScrollControl),
            new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnAutoScrollChanged)));

        public double AutoScroll
        {
            get { return (double)GetValue(AutoScrollProperty); }
            set { SetValue(AutoScrollProperty, value); }
        }

        private static void OnAutoScrollChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TimelineScrollControl control = (TimelineScrollControl)(d);
            control.OnAutoScrollChanged();
        }

        #endregion

        protected TimelineModel TimelineModel
        {
            // Direct cast: a sequence model that is not a TimelineModel throws, while null yields
            // null, which the getters below report as 0.
            get { return (TimelineModel)this.SequenceModel; }
        }

        public double VisibleStartTime
        {
            get
            {
                if (this.TimelineModel == null)
                    return 0;
                return this.TimelineModel.VisibleStartTime;
            }
            set
            {
                // do nothing
            }
        }

        public double VisibleTimespan 
        {
            get
            {
                if (this.TimelineModel == null)
                    return 0;
                return this.TimelineModel.VisibleTimespan;
            }
            set
            {
                // do nothing
            }
        }

        #region AutoScroll handling

        private void OnAutoScrollChanged()
        {
            // The timer is not stopped here; DoAutoScroll stops it on the next tick when it sees
            // the flag.
            if (AutoScroll == 0)
            {
                _autoScrollTimerStop = true;
                return;
            }

            StartAutoScrollTimer();
        }

        private void StartAutoScrollTimer()
        {
            // Repeated non-zero changes while scrolling only change the step that the next tick
            // adds.
            if (_autoScrollTimer.IsEnabled)
                return;
            _autoScrollTimer.Start();
        }

        private void OnAutoScrollTimerElapsed(object sender, EventArgs e)
        {
            DoAutoScroll();
        }

        private void DoAutoScroll()
        {
            if (_autoScrollTimerStop)
            {
                _autoScrollTimerStop = false;
                _autoScrollTimer.Stop();
                return;
            }

            if (this.TimelineModel != null)
            {
                // If the model leaves the start time unchanged after the step is added, as at a
                // limit, AutoScroll is reset to 0, which raises the stop flag for the next tick.
                double startTime = VisibleStartTime;
                this.TimelineModel.VisibleStartTime += AutoScroll;
                if (startTime == VisibleStartTime)
                {
                    AutoScroll = 0;
                    return;
                }

            }
            else
            {
                // Without a model there is nothing to scroll, so AutoScroll is zeroed and the same
                // stop path is taken.
                AutoScroll = 0;
            }
            _autoScrollTimer.Start();
        }

        #endregion

        private const int SCROLLTIMERINTERVALLMS = 20;
        private DispatcherTimer _autoScrollTimer;
        /// <summary>
        /// Set when AutoScroll becomes 0 and cleared when DoAutoScroll stops the timer.
        /// </summary>
        private bool _autoScrollTimerStop;
    }
}
