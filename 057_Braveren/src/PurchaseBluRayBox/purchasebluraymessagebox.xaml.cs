/*
 * Shows a purchase prompt whose text is bound through MessageContent and reports the user's answer
 * through DialogResult.
 */
using System.Windows;
using System.Windows.Markup;

namespace Braveren.PurchaseBluRayBox
{
    /// <summary>
    /// Interaction logic for PurchaseBluRayMessageBox.xaml
    /// </summary>
    public partial class PurchaseBluRayMessageBox : AppFramework.WPF.BraverenWindow, IComponentConnector
    {
        /// <summary>
        /// The default message is translated once, when the type is first initialised, and is used
        /// by any instance that does not set MessageContent.
        /// </summary>
        public static readonly DependencyProperty MessageContentProperty = DependencyProperty.Register ("MessageContent", typeof (string), typeof (PurchaseBluRayMessageBox), new PropertyMetadata (AppFramework.WPF.StringTranslator.GetString ( "Braveren.PurchaseBluRayBox.PurchaseBluRayMessageBox.TextBlackDescription" )));

        public PurchaseBluRayMessageBox()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        { }

        /// <summary>
        /// Closes without setting DialogResult, so ShowDialog returns false.
        /// </summary>
        private void CloseDialog(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        { }

        private void CancelButton_Click (object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, setting DialogResult closes it and makes
            // ShowDialog return false; the purchase button below returns true.
            this.DialogResult = false;
        }

        private void PurchaseButton_Click (object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        public string MessageContent
        {
            get { return GetValue(MessageContentProperty) as string ; }
            set { SetValue(MessageContentProperty,value); }
        }       
    }
}
