/*
 * Drives a selection rectangle over a scrolling time view. Four dependency properties hold the
 * selection's start and end times and its top and bottom as fractions of the height. The computed
 * SelectionRectMargin, SelectionRectTop and SelectionRectBottom turn those values into pixels,
 * with horizontal positions taken from GetXFromTime. Changes to any of the four properties, the
 * overridden time span and start time hooks, and visibility changes all go through Update, which
 * announces the computed properties only while the control is Visible.
 */
using System.Windows;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class SelectionRectControl : BasicScrollControl, INotifyPropertyChanged
    {
        public SelectionRectControl()
        {
            InitializeComponent();

            // Clipping keeps a selection whose edges map outside the control from drawing beyond
            // it.
            ClipToBounds = true;
        }

        /// <summary>
        /// Because Update skips notifications while hidden, this call refreshes the rectangle when
        /// the control becomes visible again.
        /// </summary>
        protected override void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Update();
        }

        protected override void OnTimeSpanChanged()
        {
            Update();
        }

        protected override void OnStartTimeChanged()
        {
            Update();
        }

        /// <summary>
        /// The three computed properties have no storage of their own, so bindings to them re-read
        /// only after these change notifications.
        /// </summary>
        private void Update()
        {
            if (Visibility == Visibility.Visible)
            {
                OnPropertyChanged("SelectionRectMargin");
                OnPropertyChanged("SelectionRectTop");
                OnPropertyChanged("SelectionRectBottom");
            }
        }

        public static readonly DependencyProperty SelectionRectStartTimeProperty = DependencyProperty.Register(
            "SelectionRectStartTime", typeof(double), typeof(SelectionRectControl),
            new UIPropertyMetadata(0.0, OnSelectionRectChanged));

        public double SelectionRectStartTime
        {
            get
            {
                return (double)this.GetValue(SelectionRectStartTimeProperty);
            }
            set
            {
                this.SetValue(SelectionRectStartTimeProperty, value);
            }
        }

        public static readonly DependencyProperty SelectionRectEndTimeProperty = DependencyProperty.Register(
            "SelectionRectEndTime", typeof(double), typeof(SelectionRectControl),
            new UIPropertyMetadata(0.0, OnSelectionRectChanged));

        public double SelectionRectEndTime
        {
            get
            {
                return (double)this.GetValue(SelectionRectEndTimeProperty);
            }
            set
            {
                this.SetValue(SelectionRectEndTimeProperty, value);
            }
        }

        /// <summary>
        /// Top and bottom are fractions of ActualHeight, for example 0.25 for a quarter of the way
        /// down.
        /// </summary>
        public static readonly DependencyProperty SelectionRectTopPercentProperty = DependencyProperty.Register(
            "SelectionRectTopPercent", typeof(double), typeof(SelectionRectControl),
            new UIPropertyMetadata(0.0, OnSelectionRectChanged));

        public double SelectionRectTopPercent
        {
            get
            {
                return (double)this.GetValue(SelectionRectTopPercentProperty);
            }
            set
            {
                this.SetValue(SelectionRectTopPercentProperty, value);
            }
        }

        public static readonly DependencyProperty SelectionRectBottomPercentProperty = DependencyProperty.Register(
            "SelectionRectBottomPercent", typeof(double), typeof(SelectionRectControl),
            new UIPropertyMetadata(0.0, OnSelectionRectChanged));

        public double SelectionRectBottomPercent
        {
            get
            {
                return (double)this.GetValue(SelectionRectBottomPercentProperty);
            }
            set
            {
                this.SetValue(SelectionRectBottomPercentProperty, value);
            }
        }

        /// <summary>
        /// Shared change callback for all four selection properties.
        /// </summary>
        private static void OnSelectionRectChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var self = d as SelectionRectControl;
            self.Update();
        }

        public double SelectionRectTop
        {
            get
            {
                return SelectionRectTopPercent * ActualHeight;
            }
        }

        public double SelectionRectBottom
        {
            get
            {
                return SelectionRectBottomPercent * ActualHeight;
            }
        }

        /// <summary>
        /// Builds a Thickness whose left and right are the gaps from the control edges to the
        /// selection, so an element with this margin fills exactly the selected span; with
        /// ActualWidth 500, start at x 100 and end at x 300, left is 100 and right is 200.
        /// </summary>
        public Thickness SelectionRectMargin
        {
            get
            {
                double sl = GetXFromTime(SelectionRectStartTime);
                double sr = sl;

                double er = GetXFromTime(SelectionRectEndTime);
                double el = ActualWidth - er;

                // A selection dragged right to left is normalised: with start at x 300 and end at
                // x 100 the margin is still left 100 and right 200.
                if (sl > er)
                {
                    sr = er;
                    el = ActualWidth - sl;
                }

                double st = SelectionRectTop;
                double eb = ActualHeight - SelectionRectBottom;

                // The same swap for an upside-down range: with ActualHeight 200, top 0.75 and
                // bottom 0.25, the top margin is 50 and the bottom margin is 50.
                if (SelectionRectTop > SelectionRectBottom)
                {
                    st = SelectionRectBottom;
                    eb = ActualHeight - SelectionRectTop;
                }

                return new Thickness(sr, st, el, eb);
            }
        }
    }
}
