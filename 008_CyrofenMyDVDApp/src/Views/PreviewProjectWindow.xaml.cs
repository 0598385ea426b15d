using Cyrofen.MyDVDApp.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// Plays the project as the disc would (PreviewProjectWindowViewModel): the engine's preview
    /// control is hosted once the window has loaded.
    /// </summary>
    public partial class PreviewProjectWindow : Window
    {
        public PreviewProjectWindow()
        {
            InitializeComponent();
            Loaded += (s, e) => ViewModel.SetPreviewAxControl(PreviewHost);
            Closed += (s, e) => ViewModel.IsWindowClosed = true;
        }

        private PreviewProjectWindowViewModel ViewModel
        {
            get { return (PreviewProjectWindowViewModel)DataContext; }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            ViewModel.OnKeyUp(e.Key);
        }
    }
}
