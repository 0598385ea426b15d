using System.Windows;

namespace Cyrofen.MyDVDApp.Views
{
    /// <summary>
    /// Picks the burner drive (DriveSelectionViewModel); OK ends the dialog with true.
    /// </summary>
    public partial class DriveSelectionWindow : Window
    {
        public DriveSelectionWindow()
        {
            InitializeComponent();
        }

        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
