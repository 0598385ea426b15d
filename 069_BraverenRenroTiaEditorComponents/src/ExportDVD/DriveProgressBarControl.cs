/*
 * Shows what share of the disc in one writer a byte count fills. Every dependency property uses
 * the OnChanged callback, so any change of value, colour, marquee, text visibility or writer index
 * redraws the inner ProgressBar and TextBlock through Update. Update calls GetCapacity, which
 * looks the writer up through the export module manager on every call. A missing manager, device
 * access, writer or medium, or any thrown exception, gives zero capacity and so an empty bar.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    /// <summary>
    /// A bar showing how much of the disc in the selected writer a size in bytes takes. The
    /// writer is the one at SelectedDeviceWriterIndex in the export engine's writer list, the
    /// list the burn dialog offers.
    /// </summary>
    public class DriveProgressBarControl : UserControl
    {
        /// <summary>
        /// The defaults are a light blue bar, no marquee, hidden text, a value of 0 and writer
        /// index -1. Index -1 means no writer and so zero capacity.
        /// </summary>
        public static readonly DependencyProperty ProgressBarColorProperty = DependencyProperty.Register("ProgressBarColor", typeof(Brush), typeof(DriveProgressBarControl), new FrameworkPropertyMetadata(Brushes.LightBlue, OnChanged));
        public static readonly DependencyProperty IsMarqueeVisibleProperty = DependencyProperty.Register("IsMarqueeVisible", typeof(bool), typeof(DriveProgressBarControl), new FrameworkPropertyMetadata(false, OnChanged));
        public static readonly DependencyProperty IsTextVisibleProperty = DependencyProperty.Register("IsTextVisible", typeof(bool), typeof(DriveProgressBarControl), new FrameworkPropertyMetadata(false, OnChanged));
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(long), typeof(DriveProgressBarControl), new FrameworkPropertyMetadata((long)0, OnChanged));
        public static readonly DependencyProperty SelectedDeviceWriterIndexProperty = DependencyProperty.Register("SelectedDeviceWriterIndex", typeof(int), typeof(DriveProgressBarControl), new FrameworkPropertyMetadata(-1, OnChanged));

        private readonly ProgressBar _bar = new ProgressBar();
        private readonly TextBlock _text = new TextBlock();

        public DriveProgressBarControl()
        {
            // The text block is added after the bar, so it is drawn over the bar and centred in
            // the same grid cell.
            Grid grid = new Grid();
            _text.HorizontalAlignment = HorizontalAlignment.Center;
            _text.VerticalAlignment = VerticalAlignment.Center;
            grid.Children.Add(_bar);
            grid.Children.Add(_text);
            Content = grid;
            // Applies the defaults at once, because the property callbacks only run on later
            // changes.
            Update();
        }

        public Brush ProgressBarColor
        {
            get { return (Brush)GetValue(ProgressBarColorProperty); }
            set { SetValue(ProgressBarColorProperty, value); }
        }

        public bool IsMarqueeVisible
        {
            get { return (bool)GetValue(IsMarqueeVisibleProperty); }
            set { SetValue(IsMarqueeVisibleProperty, value); }
        }

        public bool IsTextVisible
        {
            get { return (bool)GetValue(IsTextVisibleProperty); }
            set { SetValue(IsTextVisibleProperty, value); }
        }

        public long Value
        {
            get { return (long)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int SelectedDeviceWriterIndex
        {
            get { return (int)GetValue(SelectedDeviceWriterIndexProperty); }
            set { SetValue(SelectedDeviceWriterIndexProperty, value); }
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((DriveProgressBarControl)d).Update();
        }

        /// <summary>
        /// The bar is full when the size fills the disc; without a disc it stays empty.
        /// </summary>
        private void Update()
        {
            ulong capacity = GetCapacity();
            // Computes the percent of capacity and clamps it to 100; zero capacity gives 0 instead
            // of dividing by zero. For example, a Value of 2,350,000,000 on a capacity of
            // 4,700,000,000 gives 50, and any Value above the capacity shows 100.
            double percent = capacity == 0 ? 0 : Math.Min(100.0, 100.0 * Value / capacity);
            _bar.Minimum = 0;
            _bar.Maximum = 100;
            _bar.Value = percent;
            _bar.Foreground = ProgressBarColor;
            _bar.IsIndeterminate = IsMarqueeVisible;
            // Rounds to a whole percent, so 49.6 shows "50 %".
            _text.Text = percent.ToString("0") + " %";
            _text.Visibility = IsTextVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        private ulong GetCapacity()
        {
            int index = SelectedDeviceWriterIndex;
            // A negative index skips the service lookup entirely.
            IExportModuleManager moduleManager = index < 0 ? null : PublicInterface.Get<IExportModuleManager>();
            if (moduleManager == null)
                return 0;
            try
            {
                IExportDeviceAccess access = moduleManager.GetDeviceAccess();
                // ElementAtOrDefault gives null for an index past the end of the list, so a stale
                // index reads as zero capacity rather than throwing.
                IExportDeviceWriter writer = access == null ? null : access.DeviceWriters.ElementAtOrDefault(index);
                // Only a mounted medium reports capacity, and this is its full capacity, not its
                // free space. An empty drive counts as zero.
                return writer != null && writer.IsMediaMounted() ? writer.GetMediaInfo().Capacity : 0;
            }
            catch (Exception)
            {
                // Any failure of the device query also reads as no disc, so Update does not throw
                // from the dependency property callback.
                return 0;
            }
        }
    }
}
