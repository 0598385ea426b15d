using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// A timeline control that shows the time range VisibleStartTime .. VisibleEndTime across its
    /// width, and maps between x positions and times with that range.
    /// </summary>
    public class BasicScrollControl : BasicControl, IBasicControlScrollInfo, IBasicClipScrollInfo
    {
        public static readonly DependencyProperty VisibleStartTimeProperty =
            DependencyProperty.Register("VisibleStartTime", typeof(double), typeof(BasicScrollControl),
                new PropertyMetadata(0d, (d, e) => ((BasicScrollControl)d).OnStartTimeChanged()));

        public static readonly DependencyProperty VisibleTimespanProperty =
            DependencyProperty.Register("VisibleTimespan", typeof(double), typeof(BasicScrollControl),
                new PropertyMetadata(60d, (d, e) => ((BasicScrollControl)d).OnTimeSpanChanged()));

        public static readonly DependencyProperty ScrubberTimeProperty =
            DependencyProperty.Register("ScrubberTime", typeof(double), typeof(BasicScrollControl),
                new PropertyMetadata(0d, (d, e) => ((BasicScrollControl)d).OnScrubberTimeChanged()));

        public static readonly DependencyProperty AutoScrollProperty =
            DependencyProperty.Register("AutoScroll", typeof(double), typeof(BasicScrollControl),
                new PropertyMetadata(0d, (d, e) => ((BasicScrollControl)d).OnAutoScrollChanged()));

        public double VisibleStartTime
        {
            get { return (double)GetValue(VisibleStartTimeProperty); }
            set { SetValue(VisibleStartTimeProperty, value); }
        }

        public double VisibleTimespan
        {
            get { return (double)GetValue(VisibleTimespanProperty); }
            set { SetValue(VisibleTimespanProperty, value); }
        }

        public double VisibleEndTime
        {
            get { return VisibleStartTime + VisibleTimespan; }
        }

        public double ScrubberTime
        {
            get { return (double)GetValue(ScrubberTimeProperty); }
            set { SetValue(ScrubberTimeProperty, value); }
        }

        /// <summary>
        /// Seconds to scroll per auto-scroll step while dragging past an edge; 0 stops it.
        /// </summary>
        public double AutoScroll
        {
            get { return (double)GetValue(AutoScrollProperty); }
            set { SetValue(AutoScrollProperty, value); }
        }

        /// <summary>
        /// Maps an x position of this control to a time: x 0 is VisibleStartTime and ActualWidth is
        /// VisibleEndTime. A control with no width maps everything to 0.
        /// </summary>
        public virtual double GetTimeFromX(double x)
        {
            if (this.ActualWidth > 0)
                return this.VisibleStartTime + ((x * this.VisibleTimespan) / this.ActualWidth);
            return 0;
        }

        /// <summary>
        /// The inverse of GetTimeFromX; an empty visible range maps everything to 0.
        /// </summary>
        public virtual double GetXFromTime(double time)
        {
            if (this.VisibleTimespan > 0)
                return ((time - this.VisibleStartTime) / this.VisibleTimespan) * this.ActualWidth;
            return 0;
        }

        protected virtual void OnStartTimeChanged()
        {
        }

        protected virtual void OnTimeSpanChanged()
        {
        }

        protected virtual void OnScrubberTimeChanged()
        {
        }

        protected virtual void OnAutoScrollChanged()
        {
        }
    }
}
