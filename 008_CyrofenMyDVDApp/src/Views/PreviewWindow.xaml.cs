using System.Windows;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// Plays one media file (PreviewWindowViewModel).
    /// </summary>
    public partial class PreviewWindow : Window
    {
        public PreviewWindow()
        {
            InitializeComponent();
        }
    }
}
