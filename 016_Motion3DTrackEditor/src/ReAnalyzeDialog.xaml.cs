/*
 * Modal dialog that returns true from OK and false from Cancel; its Closing handler leaves the
 * result unset, so closing the window another way makes ShowDialog return false.
 */
using System.Windows;
using System.ComponentModel;

using Braveren.AppFramework.WPF;

namespace Motion3DTrackEditor
{
    public partial class ReAnalyzeDialog : BraverenWindow
    {
        public ReAnalyzeDialog()
        {
            InitializeComponent();
        }

        void OK_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = true;
        }

        void Cancel_Click( object sender, RoutedEventArgs e )
        {
            this.DialogResult = false;
        }

        private void BraverenWindow_Closing( object sender, CancelEventArgs e )
        {
        }
    }
}
