/*
 * Edits the speed of one clip, picked by track and clip index, in a modal dialog owned by the main
 * window and bound to the given data context. OK applies the speed effect as a fit-to-fill action
 * and closes with a true result. Cancel closes with false. Reset calls the embedded control's
 * Reset and leaves the dialog open. RunDialog ignores the dialog result, so its caller cannot tell
 * whether anything was applied.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

using System.Windows.Controls;
using Braveren.RenroTia.Api;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class SpeedControlDialog : BraverenWindow
    {
        public SpeedControlDialog(uint trackIndex, uint clipIndex)
        {
            InitializeComponent();
            speedControl.TrackIndex = (int)trackIndex;
            speedControl.ClipIndex = (int)clipIndex;
        }

        public static void RunDialog(object dataContext, uint trackIndex, uint clipIndex)
        {
            // Show the dialog
            var dlg = new SpeedControlDialog(trackIndex, clipIndex);
            dlg.DataContext = dataContext;
            dlg.Owner = Application.Current.MainWindow;

            dlg.ShowDialog();
        }

        #region Event handlers
        private void Cancel()
        {
            DialogResult = false;
        }

        private void DoIt()
        {
            // The effect is applied before DialogResult is set, because setting DialogResult
            // closes the modal window.
            speedControl.ApplySpeedEffect(EditActionType.FitToFill);
            DialogResult = true;
        }

        // Ok
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DoIt();
        }

        // Cancel
        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            speedControl.Reset();
        }
        #endregion Event handlers
    }
}
