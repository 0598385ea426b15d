/*
 * Code-behind for a user control whose two button handlers only forward clicks to parameterless
 * events, so the view that subscribes, not the control, decides what clearing or registering does.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// Interaction logic for PixieHandlerView.xaml
    /// </summary>
    public partial class PixieHandlerControl : UserControl
    {
        public event System.Action ClearErrors;
        public event System.Action CallRegister;


        public PixieHandlerControl()
        {
            InitializeComponent();
        }

        private void OnClearPixie(object sender, RoutedEventArgs e)
        {
            // The null check skips the call when no view has subscribed, so a click with no
            // handler does nothing instead of throwing.
            if (ClearErrors != null)
            {
                ClearErrors();
            }
        }
        private void OnRegisterPixie(object sender, RoutedEventArgs e)
        {
            if (CallRegister != null)
            {
                CallRegister();
            }
        }
    }
}
