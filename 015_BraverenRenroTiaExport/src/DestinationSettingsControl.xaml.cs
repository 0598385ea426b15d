/*
 * Shows the drive that holds a bindable export folder and reports its total size, free space and
 * percentage used as read-only dependency properties. Each change to ExportFolderPath runs
 * UpdateDiskSpace, which reads the drive through DriveInfo and stores the three figures. A
 * non-zero DiskSpaceUpdateInterval starts a dispatcher timer that repeats the same refresh, and
 * setting it back to zero stops the timer. The two private fields are the only state shared
 * between the interval setter, the timer logic and the tick handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Threading;

namespace Braveren.RenroTia.Export
{
    /// <summary>
    /// Interaction logic for DestinationSettingsControl.xaml
    /// </summary>
    public partial class DestinationSettingsControl : UserControl
    {
        /// <summary>
        /// Created lazily by UpdateDiskSpaceTimer and set back to null when polling is turned off.
        /// </summary>
        private DispatcherTimer m_UpdateTimer;
        /// <summary>
        /// Zero means no periodic refresh, so no timer exists until a non-zero interval is
        /// assigned.
        /// </summary>
        private TimeSpan m_DiskSpaceUpdateInterval = TimeSpan.Zero;

        public DestinationSettingsControl()
        {
            InitializeComponent();
        }

        public string ExportFolderPath
        {
            get { return (string)GetValue(ExportFolderPathProperty); }
            set { SetValue(ExportFolderPathProperty, value); }
        }

        /// <summary>
        /// Edits flow back to the bound source by default, and each change refreshes the disk
        /// figures through OnExportFolderPathChanged.
        /// </summary>
        public static readonly DependencyProperty ExportFolderPathProperty =
            DependencyProperty.Register(
                "ExportFolderPath",
                typeof(string),
                typeof(DestinationSettingsControl),
                new FrameworkPropertyMetadata(
                    null,
                    FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    new PropertyChangedCallback(OnExportFolderPathChanged)
                    ));

        public long TotalDiskSpace
        {
            get { return (long)GetValue(TotalDiskSpaceProperty); }
            private set { SetValue(TotalDiskSpacePropertyKey, value); }
        }

        /// <summary>
        /// Only this control can write the value, through the key. Bindings read it through
        /// TotalDiskSpaceProperty. It holds bytes, as reported by DriveInfo.
        /// </summary>
        private static readonly DependencyPropertyKey TotalDiskSpacePropertyKey =
            DependencyProperty.RegisterReadOnly(
                "TotalDiskSpace",
                typeof(long),
                typeof(DestinationSettingsControl),
                new UIPropertyMetadata(0L));

        public static readonly DependencyProperty TotalDiskSpaceProperty = TotalDiskSpacePropertyKey.DependencyProperty;

        public long FreeDiskSpace
        {
            get { return (long)GetValue(FreeDiskSpaceProperty); }
            private set { SetValue(FreeDiskSpacePropertyKey, value); }
        }

        private static readonly DependencyPropertyKey FreeDiskSpacePropertyKey =
           DependencyProperty.RegisterReadOnly(
               "FreeDiskSpace",
               typeof(long),
               typeof(DestinationSettingsControl),
               new UIPropertyMetadata(0L));

        public static readonly DependencyProperty FreeDiskSpaceProperty = FreeDiskSpacePropertyKey.DependencyProperty;

        public double PercentageUsedDiskSpace
        {
            get { return (double)GetValue(PercentageUsedDiskSpaceProperty); }
            private set { SetValue(PercentageUsedDiskSpacePropertyKey, value); }
        }

        private static readonly DependencyPropertyKey PercentageUsedDiskSpacePropertyKey =
           DependencyProperty.RegisterReadOnly(
               "PercentageUsedDiskSpace",
               typeof(double),
               typeof(DestinationSettingsControl),
               new UIPropertyMetadata(0.0));

        public static readonly DependencyProperty PercentageUsedDiskSpaceProperty = PercentageUsedDiskSpacePropertyKey.DependencyProperty;

        public TimeSpan DiskSpaceUpdateInterval
        {
            get => m_DiskSpaceUpdateInterval;
            set
            {
                // Assigning the same interval again does nothing, so the timer is not touched.
                if(m_DiskSpaceUpdateInterval != value)
                {
                    m_DiskSpaceUpdateInterval = value;
                    UpdateDiskSpaceTimer();
                }
            }
        }

        public void UpdateDiskSpace()
        {
            string path = ExportFolderPath;
            // For "C:\Exports\a" the root is "C:\". A relative path such as "exports" has an empty
            // root, so every figure is reset to zero.
            var driveLetter = string.IsNullOrEmpty(path) ? null : Path.GetPathRoot(path);

            if (String.IsNullOrEmpty(driveLetter))
            {
                TotalDiskSpace = 0;
                FreeDiskSpace = 0;
                PercentageUsedDiskSpace = 0;
            }
            else
            {
                try
                {
                    // Only the drive letter is passed, for example "C" taken from "C:\".
                    DriveInfo driveInfo = new DriveInfo(driveLetter.Substring(0, 1));

                    TotalDiskSpace = driveInfo.TotalSize;
                    FreeDiskSpace = driveInfo.AvailableFreeSpace;
                    // Total is stored before the percentage because the formula reads both
                    // properties back. For example, with 500 GB total and 125 GB free, 100 * 375 /
                    // 500 gives 75.0.
                    PercentageUsedDiskSpace = 100.0 * (TotalDiskSpace - FreeDiskSpace) / TotalDiskSpace;
                }
                catch (Exception ex) when (ex is ArgumentException || ex is IOException)
                {
                    // A bad drive name or an unreadable drive, such as one that is not ready,
                    // resets the figures to zero. Other exception types still propagate.
                    TotalDiskSpace = 0;
                    FreeDiskSpace = 0;
                    PercentageUsedDiskSpace = 0;
                }
            }
        }

        private void UpdateDiskSpaceTimer()
        {
            if (m_DiskSpaceUpdateInterval != TimeSpan.Zero)
            {
                if (m_UpdateTimer == null)
                {
                    // Background priority lets ticks wait behind input and rendering. The first
                    // refresh comes one interval after the timer is enabled, not at once.
                    m_UpdateTimer = new DispatcherTimer(DispatcherPriority.Background);
                    m_UpdateTimer.Interval = m_DiskSpaceUpdateInterval;
                    m_UpdateTimer.Tick += OnUpdateTimerTick;
                    m_UpdateTimer.IsEnabled = true;
                }
                else
                {
                    // Changing the interval of a running timer takes effect from the next tick.
                    m_UpdateTimer.Interval = m_DiskSpaceUpdateInterval;
                }
            }
            else if (m_UpdateTimer != null)
            {
                // Dropping the reference means a later non-zero interval builds a fresh timer.
                m_UpdateTimer.IsEnabled = false;
                m_UpdateTimer = null;
            }
        }

        private void OnUpdateTimerTick(object sender, EventArgs e)
        {
            UpdateDiskSpace();
        }

        /// <summary>
        /// Static because the property metadata needs a static callback. The owning control arrives
        /// as d.
        /// </summary>
        private static void OnExportFolderPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var destinationSettingsControl = (DestinationSettingsControl)d;
            destinationSettingsControl.UpdateDiskSpace();
        }
    }
}
