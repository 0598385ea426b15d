using Cyrofen.MyDVDApp.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The MagicDVD page (MagicDVDMakerViewModel): the disc's name, its titles, its theme and the
    /// space it takes; preview and burn; the switch to the advanced page.
    /// </summary>
    public partial class MagicDVDMakerView : UserControl
    {
        public MagicDVDMakerView()
        {
            InitializeComponent();
        }

        private MagicDVDMakerViewModel ViewModel
        {
            get { return (MagicDVDMakerViewModel)DataContext; }
        }

        private void OnSwitchWorkViewClick(object sender, RoutedEventArgs e)
        {
            ViewModel.SwitchWorkView(false, true);
        }

        private void OnPreviewClick(object sender, RoutedEventArgs e)
        {
            ViewModel.PreviewDVDProject();
        }

        private void OnBurnClick(object sender, RoutedEventArgs e)
        {
            ViewModel.BurnDVDProject();
        }
    }
}
