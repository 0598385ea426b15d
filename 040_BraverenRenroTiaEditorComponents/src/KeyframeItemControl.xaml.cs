/*
 * Draws one keyframe marker whose shape, color and number show how its Priority compares with
 * CurPriority, and asks ancestor elements to seek when it is clicked. All four dependency
 * properties share one static change callback, which redraws the marker through Refresh. Only
 * KF_RENDER markers are redrawn there. Only markers of other types raise the bubbling seek event,
 * and its source is the enclosing TimelineItem found from this control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Util
{
    public partial class KeyframeItemControl : UserControl
    {
        /// <summary>
        /// These brushes are shared by every instance, and Refresh assigns the same brush object to
        /// both the path fill and the text.
        /// </summary>
        private static SolidColorBrush _green = new SolidColorBrush(Colors.Green);
        private static SolidColorBrush _red = new SolidColorBrush(Colors.Red);

        /// <summary>
        /// The callback runs only when a value actually changes, so a control left at the default 0
        /// is not redrawn until one of the properties is set.
        /// </summary>
        public static readonly DependencyProperty PriorityProperty = DependencyProperty.Register("Priority", typeof(int), typeof(KeyframeItemControl),
            new PropertyMetadata(0, OnPropertyChanged));

        public static readonly DependencyProperty CurPriorityProperty = DependencyProperty.Register("CurPriority", typeof(int), typeof(KeyframeItemControl),
            new PropertyMetadata(0, OnPropertyChanged));

        public static readonly DependencyProperty KeyframeControlTypeProperty = DependencyProperty.Register("KeyframeControlType", typeof(KeyframeControlType), typeof(KeyframeItemControl),
            new PropertyMetadata(KeyframeControlType.KF_RENDER, OnPropertyChanged));

        public static readonly DependencyProperty ToolTipStringProperty = DependencyProperty.Register("ToolTipString", typeof(string), typeof(KeyframeItemControl),
            new PropertyMetadata(string.Empty, OnPropertyChanged));

        // define routed event
        public static readonly RoutedEvent KeyframeItemControlSeekRequireEvent = EventManager.RegisterRoutedEvent("KeyframeItemControlSeekRequire",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(KeyframeItemControl));

        public KeyframeItemControl()
        {
            InitializeComponent();
        }

        /// property
        public int Priority
        {
            get { return (int)GetValue(PriorityProperty); }
            set { SetValue(PriorityProperty, value); }
        }

        public int CurPriority
        {
            get { return (int)GetValue(CurPriorityProperty); }
            set { SetValue(CurPriorityProperty, value);}
        }

        public KeyframeControlType KeyframeControlType
        {
            get { return (KeyframeControlType)GetValue(KeyframeControlTypeProperty); }
            set { SetValue(KeyframeControlTypeProperty, value);}
        }

        public string ToolTipString
        {
            get { return (string)GetValue(ToolTipStringProperty); }
            set { SetValue(ToolTipStringProperty, value);}
        }

        /// <summary>
        /// Redraws on any change of Priority, CurPriority, KeyframeControlType or ToolTipString;
        /// the type check skips objects that are not this control.
        /// </summary>
        public static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            KeyframeItemControl self = d as KeyframeItemControl;
            if (self != null)
            {
                self.Refresh();
            }
        }

        private void Refresh()
        {
            // Markers of other types keep whatever the XAML draws, because their path and text are
            // not touched here.
            if (KeyframeControlType == KeyframeControlType.KF_RENDER)
            {
                // Example: Priority 5 and CurPriority 3 give the red down shape and the text 2,
                // while equal priorities fall to the green up shape with the text 0.
                if (Priority > CurPriority)
                {
                    path.Data = FindResource("Skin_DownKeyFrame_Geometry") as Geometry;
                    path.Fill = _red;
                    textBlock.Foreground = _red;
                }
                else
                {
                    path.Data = FindResource("Skin_UpKeyFrame_Geometry") as Geometry;
                    path.Fill = _green;
                    textBlock.Foreground = _green;
                }
                textBlock.Text = Math.Abs(Priority - CurPriority).ToString();
            }
        }

        /// <summary>
        /// Render markers return without seeking and leave the click unhandled. Other markers raise
        /// the seek request with the TimelineItem as the event source, so handlers up the tree can
        /// tell which item was clicked; nothing is raised when no such ancestor is found.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (KeyframeControlType == KeyframeControlType.KF_RENDER)
            {
                return;
            }

            var timelineItem = this.FindParent<TimelineItem>();
            if (timelineItem != null)
            {
                RaiseEvent(new RoutedEventArgs(KeyframeItemControlSeekRequireEvent, timelineItem));
            }
        }
    }
}
