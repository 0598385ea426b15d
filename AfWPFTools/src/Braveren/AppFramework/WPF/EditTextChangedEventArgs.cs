using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// An edit of a text that the user finished.
    /// </summary>
    public class EditTextChangedEventArgs : EventArgs
    {
        private readonly string _newText;

        public EditTextChangedEventArgs(string newText)
        {
            _newText = newText;
        }

        public string NewText
        {
            get { return _newText; }
        }

        public bool Handled { get; set; }
    }
}
