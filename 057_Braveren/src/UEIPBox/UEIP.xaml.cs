/*
 * Lets the user switch UEIPAdapter on or off with a checkbox and applies the change only when OK
 * is pressed.
 */
using System.Windows;
using UEIPCS;
using System.Windows.Markup;

namespace Braveren.UEIPBox
{
    /// <summary>
    /// Interaction logic for UEIP.xaml
    /// </summary>
    public partial class UEIP : AppFramework.WPF.BraverenWindow, IComponentConnector
    {
        public UEIP()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The checkbox starts from the adapter's current state each time the window loads.
            CheckBoxUEIP.IsChecked = UEIPAdapter.IsEnabled();
        }

        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            bool isChecked = CheckBoxUEIP.IsChecked == true;
            bool isCurrEnabled = UEIPAdapter.IsEnabled();
            // Nothing is called when the choice matches the current state; enabling comes before
            // Start, and Stop comes before disabling.
            if (isChecked != isCurrEnabled)
            {
                if (isChecked)
                {
                    UEIPAdapter.Enable(true);
                    UEIPAdapter.Start();
                }
                else
                {
                    UEIPAdapter.Stop(false);
                    UEIPAdapter.Enable(false);
                }
            }
            this.Close();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            // Cancel closes without touching the adapter.
            this.Close();
        }

        }
}
