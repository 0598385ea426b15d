using System.Linq;
using System.Resources;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for the tag name window.
    /// </summary>
    public partial class TagNameWindow : BraverenWindow
    {
        private string _acceptedText;
        private bool _accepted;

        /// <summary>
        /// Returns the text given in the window edit control.
        /// </summary>
        public string Text
        {
            // Stays null unless the text was accepted, e.g. after a cancel.
            get { return _acceptedText; }
        }

        /// <summary>
        /// Sets the tag prefix on this window if in new tag mode.
        /// </summary>
        public string TagPrefix
        {
            get { return newTagName.TagPrefix; }
            set { newTagName.TagPrefix = value; }
        }


        public TagNameWindow(string textBoxInfoText)
        {
            InitializeComponent();
            // The info text goes into the edit box's Tag property, not its contents.
            newTagName.Tag = textBoxInfoText;
        }


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // first control that gets focus
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        private void okButtonAcceptClick(object sender, RoutedEventArgs e)
        {
            //For some reason pressing the button doesn't cause the BraverenTextBox
            // to fire its AcceptButtonPressed event, so this simulates it.
            newTagName.AcceptEnteredText();
        }

        //
        // This can invoke multiple times if the user
        // presses the enter key. Only want the first.
        //
        private void OnTextAccepted(object sender, RoutedEventArgs e)
        {
            if (_accepted)
                return;
            _accepted = true;
            // The full tag path is kept, so a prefix set through TagPrefix is part of the result.
            _acceptedText = newTagName.TagPath;
            // Setting DialogResult also closes a modal dialog.
            this.DialogResult = true;
            Close();
        }

        //
        // This is the cancel event.
        //
        private void OnTextRejected(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
    }
}
