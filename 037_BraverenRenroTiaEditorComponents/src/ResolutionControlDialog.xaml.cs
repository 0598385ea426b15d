/*
 * Lets the user pick a video format in a modal dialog owned by the main window, through an
 * embedded resolution control bound to the given model. RunDialog puts the current format into the
 * control. Only a true dialog result returns the control's selection.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    // [AF029] Main window for the ResolutionControlDialog
    public partial class ResolutionControlDialog : BraverenWindow
    {
        public ResolutionControlDialog(IModel model)
        {
            DataContext = model;
            InitializeComponent();
        }

        public ResolutionControl ResolutionControl
        {
            get
            {
                return resolutionControl;
            }
        }

        /// <summary>
        /// isApply is only ever set to true here, never cleared. The caller must start it as false
        /// to tell a confirmed choice from a cancel, which returns videoFormat unchanged.
        /// </summary>
        public static VideoFormat RunDialog(VideoFormat videoFormat, IModel model, ref bool isApply)
        {
            var result = videoFormat;

            // Show the dialog
            var dlg = new ResolutionControlDialog(model);
            dlg.Owner = Application.Current.MainWindow;

            // Configure Video format selection
            dlg.resolutionControl.SelectedVideoFormat = videoFormat;

            // Act on the user's response
            if (dlg.ShowDialog() == true)
            {
                result = dlg.resolutionControl.SelectedVideoFormat;
                isApply = true;
            }

            return result;
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window and makes ShowDialog in RunDialog
            // return this value.
            DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }


        void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }
    }
}
