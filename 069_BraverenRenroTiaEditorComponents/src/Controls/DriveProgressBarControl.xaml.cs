/*
 * Holds three long sizes, UsedSize, ExportedSize and TotalSize, each defaulting to 0, for the
 * control's XAML to bind to. None of them has a change callback, so the code-behind does no
 * arithmetic or validation on them.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
    /// <summary>
    /// Interaction logic for DriveProgressBarControl.xaml
    /// </summary>
    public partial class DriveProgressBarControl : UserControl
    {
        #region DepPropertys

        /// <summary>
        /// The default is written as (long)0 because a plain 0 is an int, and WPF rejects a default
        /// value whose type differs from the registered long.
        /// </summary>
        public static DependencyProperty UsedSizeProperty = DependencyProperty.Register("UsedSize", typeof(long), typeof(DriveProgressBarControl), new FrameworkPropertyMetadata((long)0));
        public static DependencyProperty ExportedSizeProperty = DependencyProperty.Register("ExportedSize", typeof(long), typeof(DriveProgressBarControl), new FrameworkPropertyMetadata((long)0));
        public static DependencyProperty TotalSizeProperty    = DependencyProperty.Register("TotalSize", typeof(long), typeof(DriveProgressBarControl), new FrameworkPropertyMetadata((long)0));

        #endregion

        #region CLR props

        public long UsedSize
        {
            get { return (long)GetValue(UsedSizeProperty); }
            set { SetValue(UsedSizeProperty, value); }
        }


        public long ExportedSize
        {
            get { return (long)GetValue(ExportedSizeProperty); }
            set { SetValue(ExportedSizeProperty, value); }
        }

        public long TotalSize
        {
            get { return (long)GetValue(TotalSizeProperty); }
            set { SetValue(TotalSizeProperty, value); }
        }

        #endregion
        
        public DriveProgressBarControl()
        {
            InitializeComponent();
        }
   }
}
