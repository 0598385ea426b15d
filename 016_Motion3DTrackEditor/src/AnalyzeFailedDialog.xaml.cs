/*
 * Dialog with a single OK button that sets its dialog result to true, both when OK is clicked and
 * when the window is closed by any other route.
 */
using System.Windows;
using System.ComponentModel;

using Braveren.AppFramework.WPF;

namespace Motion3DTrackEditor
{
    public partial class AnalyzeFailedDialog : BraverenWindow
    {
        public AnalyzeFailedDialog()
        {
            InitializeComponent();
        }

        void OK_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = true;
        }

        private void BraverenWindow_Closing( object sender, CancelEventArgs e )
        {
            this.DialogResult = true;
        }

    }
}
