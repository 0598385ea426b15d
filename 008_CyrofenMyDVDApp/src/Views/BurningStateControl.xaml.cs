using Cyrofen.MyDVDApp.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The burn's progress, end and error over a project page (the page's DVDMakerViewModelBase):
    /// the progress with its cancel, the end with its done, the error with its OK; each of these
    /// returns the page to normal.
    /// </summary>
    public partial class BurningStateControl : UserControl
    {
        public BurningStateControl()
        {
            InitializeComponent();
        }

        private DVDMakerViewModelBase ViewModel
        {
            get { return (DVDMakerViewModelBase)DataContext; }
        }

        private void OnCancelExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.CancelBurning();
        }

        private void OnDoneExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ViewModel.OnBurningUIHidden();
        }
    }
}
