/*
 * A modal single-line text prompt: Text reads and writes the text box, and an optional
 * ValidateDelegate decides whether the entered text may close the dialog with DialogResult true.
 * Pressing Return takes the same accept path as the accept handler.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for TextEntryWindow.xaml
    /// </summary>
    public partial class TextEntryWindow : BraverenWindow
    {
        public string Text
        {
            get { return textEdit.Text; }
            set { textEdit.Text = value; }
        }

        public Predicate<string> ValidateDelegate { get; set; }

        public TextEntryWindow()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Focus moves to the first focusable element and the text box's contents are all
            // selected, so typing replaces the initial value.
            MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            textEdit.SelectAll();
        }

        #region Private methods

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                OnTextAccepted(sender, e);
                // Marking the key handled stops Return from being processed further, whether or
                // not the text was accepted.
                e.Handled = true;
            }
        }

        private void OnTextAccepted(object sender, RoutedEventArgs e)
        {
            // With no validator, any text is accepted; a false result keeps the window open with
            // nothing changed.
            if (ValidateDelegate != null)
            {
                var isValid = ValidateDelegate(Text);
                if (!isValid)
                    // Invalid text; ignore.
                    return;
            }
            DialogResult = true;
            Close();
        }

        #endregion Private methods
    }
}
