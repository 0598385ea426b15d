/*
 * Routes the Cut, Copy and Paste commands of one element to events, with one manager at a time,
 * the static FocusedManager, enabling them. Each manager adds command bindings to its element.
 * Their CanExecute handlers answer true only for the active manager whose matching Can flag is
 * set. Cut and Copy ask the handler for a data object to put on the clipboard; Paste hands the
 * handler the clipboard's current data object.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Hands the program's cut, copy and paste commands to one element at a time: the active
    /// manager. A manager becomes active when its element gets the keyboard focus, or, when
    /// private, only through Activate.
    /// </summary>
    public class ClipboardManager
    {
        /// <summary>
        /// When a manager becomes the active one. The element's code names the focus case in
        /// several ways: each such name stands for it.
        /// </summary>
        public enum Activation
        {
            WhenFocused,
            Private,
            /// <summary>
            /// These names equal WhenFocused in value, so the constructor's test treats each of
            /// them as the focus case.
            /// </summary>
            ActivateOnFocus = WhenFocused,
            Focus = WhenFocused,
            KeyboardFocus = WhenFocused,
            WHENFOCUSWITHIN = WhenFocused,
            WhenHasFocus = WhenFocused,
            WithFocus = WhenFocused
        }

        private readonly UIElement _element;

        public ClipboardManager(UIElement element, Activation activation)
        {
            _element = element;
            if (activation == Activation.WhenFocused)
            {
                _element.IsKeyboardFocusWithinChanged += OnFocusWithinChanged;
            }
            _element.CommandBindings.Add(new CommandBinding(ApplicationCommands.Cut, OnCut, OnCanCut));
            _element.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, OnCopy, OnCanCopy));
            _element.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnPaste, OnCanPaste));
        }

        public event ClipboardEventHandler Activated;

        public event ClipboardEventHandler Cut;

        public event ClipboardEventHandler Copy;

        public event ClipboardEventHandler Paste;

        /// <summary>
        /// The active manager; null while none is.
        /// </summary>
        public static ClipboardManager FocusedManager { get; private set; }

        public bool CanCut { get; set; }

        public bool CanCopy { get; set; }

        public bool CanPaste { get; set; }

        public void Activate()
        {
            if (FocusedManager == this)
            {
                return;
            }
            // The previous manager is dropped before this one is set, so at most one is active.
            // Activated fires only on a change, not when this manager already was active.
            if (FocusedManager != null)
            {
                FocusedManager.Deactivate();
            }
            FocusedManager = this;
            if (Activated != null)
            {
                Activated(this, new ClipboardEventArgs(null));
            }
        }

        public void Deactivate()
        {
            // Deactivating a manager that is not the active one leaves FocusedManager alone.
            if (FocusedManager == this)
            {
                FocusedManager = null;
            }
        }

        private void OnFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Losing focus does not deactivate, so a manager stays active until another activates
            // or Deactivate is called.
            if ((bool)e.NewValue)
            {
                Activate();
            }
        }

        private void OnCanCut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FocusedManager == this && CanCut;
            // Handled stops the query from routing on to an ancestor's binding for the same
            // command.
            e.Handled = true;
        }

        private void OnCanCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FocusedManager == this && CanCopy;
            e.Handled = true;
        }

        private void OnCanPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = FocusedManager == this && CanPaste;
            e.Handled = true;
        }

        private void OnCut(object sender, ExecutedRoutedEventArgs e)
        {
            PutOnClipboard(Cut);
            e.Handled = true;
        }

        private void OnCopy(object sender, ExecutedRoutedEventArgs e)
        {
            PutOnClipboard(Copy);
            e.Handled = true;
        }

        private void OnPaste(object sender, ExecutedRoutedEventArgs e)
        {
            if (Paste != null)
            {
                // Paste gets whatever Clipboard.GetDataObject returns; handlers must check it for
                // the formats they accept.
                Paste(this, new ClipboardEventArgs(Clipboard.GetDataObject()));
            }
            e.Handled = true;
        }

        private void PutOnClipboard(ClipboardEventHandler handler)
        {
            if (handler == null)
            {
                return;
            }
            ClipboardEventArgs args = new ClipboardEventArgs(null);
            handler(this, args);
            // If the handler left DataObject null, the clipboard is left as it was.
            if (args.DataObject != null)
            {
                Clipboard.SetDataObject(args.DataObject);
            }
        }
    }
}
