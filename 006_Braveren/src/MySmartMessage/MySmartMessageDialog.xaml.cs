/*
 * Window that shows the page at a given URL in its Message control and records the user's answer
 * as a MessageDisposition. Each button handler sets the disposition and closes the window. Callers
 * read Disposition afterwards, and it stays GO_GET_IT unless another button was pressed.
 */
using System.Windows;
using Braveren.SmartMessage;

namespace MySmartMessage
{
    /// <summary>
    /// Interaction logic for SmartMessage.xaml
    /// </summary>
    public partial class SmartMessageDialog : Window
    {
        string _message_url;
        MessageDisposition _message_disposition;
        public SmartMessageDialog(string message_url)
        {
            InitializeComponent();
            _message_url = message_url;
            // This default is what a caller sees when the window closes without any of the three
            // buttons.
            _message_disposition = MessageDisposition.GO_GET_IT;
        }
        public MessageDisposition Disposition
        {
            get { return _message_disposition; }
        }
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The Uri is built only at load time, so a relative or malformed URL throws here
            // rather than in the constructor.
            Message.Source = new System.Uri(_message_url);
        }

        private void OnGoGetIt(object sender, RoutedEventArgs e)
        {
            _message_disposition = MessageDisposition.GO_GET_IT;
            Close();
        }

        private void OnRemindLater(object sender, RoutedEventArgs e)
        {
            _message_disposition = MessageDisposition.REMIND_LATER;
            Close();
        }

        private void OnDontShowAgain(object sender, RoutedEventArgs e)
        {
            _message_disposition = MessageDisposition.DONT_SHOW_AGAIN;
            Close();
        }
        /// <summary>
        /// "new" hides Window.Close rather than overriding it. The handlers and callers holding a
        /// SmartMessageDialog reference clear Message.Source before closing. A title-bar close or a
        /// call through a Window reference skips this step.
        /// </summary>
        public new void Close()
        {
            Message.Source = null;
            base.Close();
        }
    }
}
