/*
 * Code-behind for a WPF user control that shows error messages in a message box with a translated
 * caption. It raises ClearErrors to its owner when its clear handler runs.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.ElromexTools
{
    public partial class ErrorHandlerControl : UserControl
    {
        public ErrorHandlerControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(ErrorHandlerControl_Loaded);
            this.Unloaded += new RoutedEventHandler(ErrorHandlerControl_Unloaded);
        }

        internal void ShowError(string message)
        {

            // The caption is looked up by key on each call.
            string caption = Braveren.AppFramework.WPF.StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.ErrorHandling");
            MessageBox.Show(message, caption);
        }
        private void ErrorHandlerControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }
        private void ErrorHandlerControl_Loaded(object sender, RoutedEventArgs e)
        {

        }
        public delegate void ClearErrorsEventHandler(object sender);
        public event ClearErrorsEventHandler ClearErrors;

        private void OnClearErrors(object sender, RoutedEventArgs e)
        {
            // The delegate is copied to a local first, so a handler removed between the null check
            // and the call cannot cause a null invocation. The control itself is passed as sender,
            // not the routed sender.
            ClearErrorsEventHandler handlers = this.ClearErrors;
            if (handlers != null)
            {
                handlers(this);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
