using System.Windows;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The About dialog (AboutWindowViewModel).
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
