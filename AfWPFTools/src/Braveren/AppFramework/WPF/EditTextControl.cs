/*
 * Turns a read-only text box into an in-place editor, and IsReadOnly being false is the only sign
 * that an edit is open. FocusTextBox saves the text and unlocks the box. Enter, losing focus or
 * setting IsInEditMode to false close the edit through EndEdit, which reports EditTextChanged only
 * for a committed, changed text. Escape restores the saved text before closing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows a text that can be edited in place: a double click, or FocusTextBox, starts the
    /// edit; Enter or leaving ends it and reports a changed text, Escape drops it.
    /// </summary>
    public class EditTextControl : TextBox
    {
        /// <summary>
        /// The text when the edit began; e.g. "abc" edited to "abd" is reported, "abc" left as
        /// "abc" is not.
        /// </summary>
        private string _textBeforeEdit;

        public EditTextControl()
        {
            IsReadOnly = true;
        }

        public event EditTextChangedEventHandler EditTextChanged;

        /// <summary>
        /// Setting it starts or ends (and reports) an edit.
        /// </summary>
        public bool IsInEditMode
        {
            get { return !IsReadOnly; }
            set
            {
                // Setting true during an edit does nothing, so the saved text is kept.
                if (value && IsReadOnly)
                {
                    FocusTextBox();
                }
                else if (!value)
                {
                    EndEdit(true);
                }
            }
        }

        public void FocusTextBox()
        {
            _textBeforeEdit = Text;
            IsReadOnly = false;
            Focus();
            SelectAll();
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (IsReadOnly)
            {
                FocusTextBox();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (!IsReadOnly && e.Key == Key.Enter)
            {
                EndEdit(true);
                e.Handled = true;
            }
            else if (!IsReadOnly && e.Key == Key.Escape)
            {
                Text = _textBeforeEdit;
                EndEdit(false);
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            EndEdit(true);
        }

        private void EndEdit(bool commit)
        {
            // An edit that is already closed is not ended again, so Enter and the focus loss after
            // it report only once.
            if (IsReadOnly)
            {
                return;
            }
            // Locked before the event, so a handler that moves focus finds the edit already
            // closed.
            IsReadOnly = true;
            if (commit && Text != _textBeforeEdit && EditTextChanged != null)
            {
                EditTextChanged(this, new EditTextChangedEventArgs(Text));
            }
        }
    }
}
