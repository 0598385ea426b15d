/*
 * A TextBox that hands text editing to subscribers through its events instead of relying on its
 * own undo stack. Space, Return and Tab keystrokes are forwarded as text, Escape is swallowed, and
 * other keys go out through KeyDown_TextBoxNoWpfUndo. Undo and redo are re-executed on the main
 * window, while paste and cut go to their events. Typed text is forwarded in OnPreviewTextInput,
 * which asks CheckIsTextSame_TextBoxNoWpfUndo about the box text both before and after forwarding.
 * When both checks report a difference it sets _needSetTextForce, and OnTextInput then pushes the
 * box's whole text through TextInput_TextSet_Force.
 */
using Braveren.AppFramework.WPF;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Handle IME input, and close wpf undo support.
    /// </summary>
    public class TextBoxNoWpfUndo : TextBox
    {
        CommandBinding undoBinding;
        CommandBinding redoBinding;
        CommandBinding pasteBinding;
        CommandBinding cutBinding;
        /// <summary>
        /// Time of the last input, used to tell whether two inputs are less than 200ms apart.
        /// </summary>
        private DateTime _lastInputTime = DateTime.Now;
        public event KeyDown_TextBoxNoWpfUndo_Handler KeyDown_TextBoxNoWpfUndo;
        public event TextInput_TextBoxNoWpfUndo_Handler TextInput_TextBoxNoWpfUndo;
        public event TextInput_TextBoxNoWpfUndo_Handler PresetForTextInput_TextBoxNoWpfUndo;
        public event TextInput_TextBoxNoWpfUndo_Handler TextInput_TextSet_Force;
        public event CommandExecute_TextBoxNoWpfUndo_Handler Paste_TextBoxNoWpfUndo;
        public event CommandExecute_TextBoxNoWpfUndo_Handler Cut_TextBoxNoWpfUndo;
        /// <summary>
        /// Used to determine whether the text is the same.
        /// </summary>
        public event CheckIsTextSame_TextBoxNoWpfUndo_Handler CheckIsTextSame_TextBoxNoWpfUndo;
        /// <summary>
        /// Set in OnPreviewTextInput and read in OnTextInput, which follows it for the same input.
        /// True means the box's whole text is to be pushed to TextInput_TextSet_Force.
        /// </summary>
        private bool _needSetTextForce = false;
        public TextBoxNoWpfUndo()
        {
            //关闭Wpf 的undo redo
            this.UndoLimit = 1;

            // Replaces the default text box context menu with the editor's own menu.
            this.ContextMenu = (ContextMenu)new EditorContextMenu();

            // Each binding routes its command to one of the handlers at the end of the class, and
            // the binding instances are kept in fields.
            undoBinding = new CommandBinding(ApplicationCommands.Undo, UndoExecuted);
            redoBinding = new CommandBinding(ApplicationCommands.Redo, RedoExecuted);
            pasteBinding = new CommandBinding(ApplicationCommands.Paste, PasteExecuted);
            cutBinding = new CommandBinding(ApplicationCommands.Cut, CutExecuted);
            this.CommandBindings.Add(undoBinding);
            this.CommandBindings.Add(redoBinding);
            this.CommandBindings.Add(pasteBinding);
            this.CommandBindings.Add(cutBinding);
        }
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Space is forwarded as " " but, unlike Return and Tab, is not marked handled, so the
            // key still goes on to the box's normal processing.
            if (e.Key == Key.Space)
            {
                if (this.TextInput_TextBoxNoWpfUndo != null)
                {
                    this.TextInput_TextBoxNoWpfUndo(this, " ");
                }
                return;
            }
            else if (e.Key == Key.Return || e.Key == Key.Return)
            {
                if (this.TextInput_TextBoxNoWpfUndo != null)
                {
                    this.TextInput_TextBoxNoWpfUndo(this, "\r");
                }
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Tab)
            {
                if (this.TextInput_TextBoxNoWpfUndo != null)
                {
                    this.TextInput_TextBoxNoWpfUndo(this, "\t");
                }
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape is consumed without being forwarded to any event.
                e.Handled = true;
                return;
            }
            // Only keys not matched above reach KeyDown_TextBoxNoWpfUndo.
            if (this.KeyDown_TextBoxNoWpfUndo != null)
            {
                this.KeyDown_TextBoxNoWpfUndo(this, e);
            }
        }
        //由于WPF中的PreviewTextInput事件触发的有时候并不是逐个字符，如果在书写过程中说快时导致后面字符的丢失。
        //解决方法：为了保证输入的文字是逐字输入，添加一个计时器，判断两个输入间隔的时间，如果小于200ms，则逐字输入。否则取Textbox.text赋值
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            base.OnPreviewTextInput(e);
            // An empty composition forwards nothing and only requests a full-text push in
            // OnTextInput.
            if (string.IsNullOrEmpty(e.Text))
            {
                this._needSetTextForce = true;
            }
            else
            {
                //IME If you enter them one character at a time, they will not be forced to be cleaned.
                TextBox Textbox = e.Source as TextBox;
                bool sameBefore = true;
                bool sameAfter = true;
                // Nothing is forwarded when a forced set is pending, the input equals the whole
                // box text and it came within 200ms of the previous input; sameBefore and sameAfter then stay
                // true, so the flag is cleared.
                if (this._needSetTextForce && Textbox != null && e.Text == Textbox.Text && (DateTime.Now - this._lastInputTime).TotalMilliseconds < 200)
                {
                }
                else
                {
                    // sameBefore is the check before forwarding and sameAfter the check after. Only when both
                    // report a difference does OnTextInput push the whole box text.
                    if (this.CheckIsTextSame_TextBoxNoWpfUndo != null)
                    {
                        sameBefore = this.CheckIsTextSame_TextBoxNoWpfUndo(Textbox.Text);
                    }
                    if (this.PresetForTextInput_TextBoxNoWpfUndo != null)
                    {
                        this.PresetForTextInput_TextBoxNoWpfUndo(this, Textbox.Text);
                    }
                    if (this.TextInput_TextBoxNoWpfUndo != null)
                    {
                        this.TextInput_TextBoxNoWpfUndo(this, e.Text);
                    }
                    if (this.CheckIsTextSame_TextBoxNoWpfUndo != null)
                    {
                        sameAfter = this.CheckIsTextSame_TextBoxNoWpfUndo(Textbox.Text);
                    }
                }
                // For example, a check before forwarding that reports a difference (false) and a
                // check after it that still reports a difference (false) set the flag. If either
                // check reports the texts equal, or no checker is subscribed, the flag is cleared.
                if (!sameBefore && !sameAfter)
                {
                    this._needSetTextForce = true;
                }
                else
                {
                    this._needSetTextForce = false;
                }
            }
            // The time is updated on every preview input, empty ones included, so the 200ms window
            // is measured from the previous input of any kind.
            this._lastInputTime = DateTime.Now;
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);

            // base.OnTextInput runs first, so the text pushed is what the box holds after its own
            // handling of this input.
            if (this._needSetTextForce)
            {
                TextBox Textbox = e.Source as TextBox;
                if (Textbox != null)
                {
                    if (this.TextInput_TextSet_Force != null)
                    {
                        this.TextInput_TextSet_Force(this, Textbox.Text);
                    }
                }
            }
        }
        private void UndoExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // Undo is re-executed with a null parameter on the main window, so the application's
            // undo handling applies instead of the box's own.
            ApplicationCommands.Undo.Execute(null, Application.Current.MainWindow);
        }

        private void RedoExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // Redo is rerouted to the main window in the same way as undo.
            ApplicationCommands.Redo.Execute(null, Application.Current.MainWindow);
        }

        private void PasteExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // Paste is handed to subscribers with the original sender and args; with no
            // subscriber, nothing is done here.
            if (this.Paste_TextBoxNoWpfUndo != null)
            {
                this.Paste_TextBoxNoWpfUndo(sender, args);
            }
        }

        private void CutExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // Cut follows the same pattern as paste and does nothing without a subscriber.
            if (this.Cut_TextBoxNoWpfUndo != null)
            {
                this.Cut_TextBoxNoWpfUndo(sender, args);
            }
        }
    }
}
