/*
 * Checks for an update on a background thread when the window loads, then swaps the checking
 * message for either an update offer or a no-update message. Choosing update starts the update
 * command on another thread and closes the window without waiting for it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Threading;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.UpdateBox
{
    /// <summary>
    /// Interaction logic for Update.xaml
    /// </summary>

    public partial class Update : AppFramework.WPF.BraverenWindow, IComponentConnector
    {
        public Update()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Thread check = new Thread(delegate ()
            {
                const int UPDATE_AVAILABLE = 1;

                int result = JalreVia.runUpdateCommand(" /c" , true, false);

                // Any result other than 1 is shown as no update.
                if(result == UPDATE_AVAILABLE)
                {              
                    // The controls belong to the UI thread, so the visibility changes are queued
                    // to the window's dispatcher instead of made from this thread.
                    Dispatcher.BeginInvoke((Action)(() =>
                        {
                            CheckingUpdate.Visibility = Visibility.Collapsed;
                            HasUpdate.Visibility = Visibility.Visible;
                            UpdateButton.Visibility = Visibility.Visible;
                        }));
                }
                else
                {
                    Dispatcher.BeginInvoke((Action)(() =>
                        {
                            CheckingUpdate.Visibility = Visibility.Collapsed;
                            NoUpdate.Visibility = Visibility.Visible;
                            OKButton.Visibility = Visibility.Visible;
                        }));
                }
            });
            check.Start();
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
            this.Close();
        }

        private void OnUpdate(object sender, RoutedEventArgs e)
        {
            Thread getUpdate = new Thread(delegate ()
            {
                JalreVia.runUpdateCommand(" /r", false, false);
            });
            getUpdate.Start();
            // The window closes right after starting the thread; the update command keeps running
            // without it.
            this.Close();
        }
        
    }
}
