using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A text box whose text is accepted with Enter and rejected with Escape.
    /// </summary>
    public class AutoCompleteEditBox : TextBox
    {
        public event RoutedEventHandler TextAccepted;

        public event RoutedEventHandler TextRejected;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter && TextAccepted != null)
            {
                TextAccepted(this, new RoutedEventArgs());
                e.Handled = true;
            }
            else if (e.Key == Key.Escape && TextRejected != null)
            {
                TextRejected(this, new RoutedEventArgs());
                e.Handled = true;
            }
            if (!e.Handled)
            {
                base.OnKeyDown(e);
            }
        }
    }
}
