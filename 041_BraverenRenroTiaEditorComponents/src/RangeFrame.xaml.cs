/*
 * Shows a rectangle marking the player's visible time window inside this control's own visible
 * window. Both windows are dependency properties registered with AffectsRender, so a change
 * triggers OnRender. OnRender maps the player window into pixels and applies it to the RangeRect
 * element as its left margin and width.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Interaction logic for RangeFrame.xaml
    /// </summary>
    public partial class RangeFrame : UserControl
    {
        public RangeFrame()
        {
            InitializeComponent();          
        }



        #region DependencyProperties

        /// <summary>
        /// Start of the time window that is mapped onto this control's full ActualWidth, in the
        /// same units as PlayerVisibleStartTime.
        /// </summary>
        public static readonly DependencyProperty VisibleStartTimeProperty = DependencyProperty.Register("VisibleStartTime",
                                                            typeof(double), typeof(RangeFrame), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, null));
        public double VisibleStartTime
        {
            set { SetValue(VisibleStartTimeProperty, value); }
            get { return (double)GetValue(VisibleStartTimeProperty); }
        }

        public static readonly DependencyProperty VisibleTimespanProperty = DependencyProperty.Register("VisibleTimespan",
                                                    typeof(double), typeof(RangeFrame), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender, null));
        public double VisibleTimespan
        {
            set { SetValue(VisibleTimespanProperty, value); }
            get { return (double)GetValue(VisibleTimespanProperty); }
        }

        /// <summary>
        /// Start of the marked window; a value below VisibleStartTime yields a negative left
        /// margin.
        /// </summary>
        public static readonly DependencyProperty PlayerVisibleStartTimeProperty = DependencyProperty.Register("PlayerVisibleStartTime",
                                                    typeof(double), typeof(RangeFrame), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender, null));
        public double PlayerVisibleStartTime
        {
            set { SetValue(PlayerVisibleStartTimeProperty, value); }
            get { return (double)GetValue(PlayerVisibleStartTimeProperty); }
        }

        /// <summary>
        /// Length of the marked window. Its default equals VisibleTimespan's, so with default
        /// values the rectangle fills the whole width.
        /// </summary>
        public static readonly DependencyProperty PlayerVisibleTimespanProperty = DependencyProperty.Register("PlayerVisibleTimespan",
                                                    typeof(double), typeof(RangeFrame), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender, null));
        public double PlayerVisibleTimespan
        {
            set { SetValue(PlayerVisibleTimespanProperty, value); }
            get { return (double)GetValue(PlayerVisibleTimespanProperty); }
        }

        public static readonly DependencyProperty PlayerPosProperty = DependencyProperty.Register("PlayerPos",
                                                            typeof(double), typeof(RangeFrame), new FrameworkPropertyMetadata(10.0, FrameworkPropertyMetadataOptions.AffectsRender, null));
        public double PlayerPos
        {
            set { SetValue(PlayerPosProperty, value); }
            get { return (double)GetValue(PlayerPosProperty); }
        }

        #endregion //DependencyProperties

        #region DrawingMembers

        protected override void OnRender(DrawingContext dc)
        {
            // A zero span would make both ratios below infinite or NaN, so rendering returns and
            // leaves RangeRect as it was.
            if (VisibleTimespan == 0) // Dividing by zero!!
                return;

            // Example: VisibleStartTime 0, VisibleTimespan 100, PlayerVisibleStartTime 25 and a
            // width of 400 px give a left margin of 25/100*400 = 100 px.
            RangeRect.Margin = new Thickness(((PlayerVisibleStartTime - VisibleStartTime) / VisibleTimespan) * this.ActualWidth, 0, 0, 0);
            // With PlayerVisibleTimespan 10 in that example, the rectangle is 10/100*400 = 40 px
            // wide.
            RangeRect.Width = (PlayerVisibleTimespan / VisibleTimespan) * this.ActualWidth;
        }
        #endregion //DrawingMembers
    }
}
