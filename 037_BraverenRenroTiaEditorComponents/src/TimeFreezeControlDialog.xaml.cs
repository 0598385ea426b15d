/*
 * Asks the user for a duration in a time control and returns it aligned to the frame grid.
 * GetDuration builds the dialog, centres it on the mouse position over the main window, prefills
 * the time and frame rate, and shows it modally. OK and Cancel only set DialogResult, which
 * GetDuration checks.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Resources;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for TimeFreezeControlDialog.xaml
    /// </summary>
    public partial class TimeFreezeControlDialog : AppFramework.WPF.BraverenWindow
    {
        public TimeFreezeControlDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A positive entry is returned aligned with a step of 1/FrameRate. An entry of 0 becomes
        /// one frame, 1/FrameRate, which is 0.04 at 25 fps. On cancel or a negative entry the
        /// method returns MTime.Unassigned.
        /// </summary>
        public static MTime GetDuration(Braveren.TaltaNia.MTime duration, double FrameRate)
        {
            var dialog = new TimeFreezeControlDialog();

            var point = Braveren.AppFramework.WPF.Screen.PointToNormalizedScreen(System.Windows.Application.Current.MainWindow,
                                                            System.Windows.Input.Mouse.GetPosition(System.Windows.Application.Current.MainWindow));
            dialog.Owner = System.Windows.Application.Current.MainWindow;
            // Subtracting half the width and half the height centres the window on the pointer.
            dialog.Left = point.X - dialog.Width / 2;
            dialog.Top = point.Y - dialog.Height / 2;

            dialog.timeControl.Time = duration;
            dialog.timeControl.FrameRate = FrameRate;

            if (dialog.ShowDialog() == true)
            {
                if (dialog.timeControl.Time > new MTime(0))
                {
                    MTime result = new MTime((double)dialog.timeControl.Time);
                    result.Align(1 / FrameRate);
                    return result;
                }
                else if (dialog.timeControl.Time == new MTime(0))
                {
                    MTime result = new MTime(1 / FrameRate);
                    result.Align(1 / FrameRate);
                    return result;
                }
            }

            return Braveren.TaltaNia.MTime.Unassigned;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {

        }

    }
}
