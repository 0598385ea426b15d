/*
 * Welcome dialog with two exits: a plain close, or an import choice. The import choice sets
 * IsOpenImport on the FirstTimeUsageModel data context and then closes.
 */
using System.Windows;
using Braveren.AppFramework.WPF;

namespace MyFirstTimeUsage
{
    /// <summary>
    /// Interaction logic for FirstTimeUsage.xaml
    /// </summary>
    public partial class FirstTimeUsage : BraverenWindow
    {
        public FirstTimeUsage()
        {
            InitializeComponent();
         }
        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OpenImporterDialog(object sender, RoutedEventArgs e)
        {
            Hide();
            // If the DataContext is not a FirstTimeUsageModel, the flag is not set and the dialog
            // just closes.
            if (DataContext is Braveren.RenroTia.HelpTools.FirstTimeUsageModel)
                (DataContext as Braveren.RenroTia.HelpTools.FirstTimeUsageModel).IsOpenImport = true;
            Close();
        }
    }
}
