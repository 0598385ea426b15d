using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.ViewModels;
using Microsoft.Win32;
using System.Windows;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The start-up page: a new project of one of the allowed disc types (in the MagicDVD page or
    /// the advanced one, under the name and folder shown), or a project to open.
    /// </summary>
    public partial class StartUpWindow : Window
    {
        private readonly StartUpWindowViewModel _ViewModel;

        public StartUpWindow(StartUpWindowViewModel vm)
        {
            InitializeComponent();
            _ViewModel = vm;
            DataContext = vm;
        }

        private void OnProjectTypeClick(object sender, RoutedEventArgs e)
        {
            _ViewModel.MyDVDProjectType = (MyDVDProjectType)((FrameworkElement)sender).Tag;
            DialogResult = true;
        }

        private void OnSelectFolderClick(object sender, RoutedEventArgs e)
        {
            _ViewModel.SubWndVM.SelectProjectSaveToFolder(this);
        }

        private void OnOpenLastProjectClick(object sender, RoutedEventArgs e)
        {
            _ViewModel.OpenLastProject();
            DialogResult = true;
        }

        private void OnOpenProjectClick(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = _ViewModel.GetProjectFileNameFromOpenfileDialog();
            if (dlg.ShowDialog(this) == true)
            {
                _ViewModel.OpenProjectFromProjectFileName = dlg.FileName;
                DialogResult = true;
            }
        }
    }
}
