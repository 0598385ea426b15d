using System.Windows;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// The progress dialog (ProgressWindowViewModel).
    /// </summary>
    public partial class ProgressWindow : Window
    {
        public ProgressWindow()
        {
            InitializeComponent();
        }
    }
}
