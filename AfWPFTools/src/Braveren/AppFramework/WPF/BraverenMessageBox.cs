/*
 * Shows the program's message boxes along two paths. The standard MessageBox is used while buttons
 * keep their usual names. A window built here is used when buttons need other texts, an element
 * serves as the message, or a "don't ask again" check box is wanted. Overloads without an owner
 * take one from GetActiveWindow, and all of them end in one of the two final Show methods. Stored
 * answers live in a static dictionary, guarded by a lock and lasting while the program runs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The program's message boxes. A box asked with a "don't ask again" id returns the answer
    /// stored under that id without showing itself.
    /// </summary>
    public static class BraverenMessageBox
    {
        /// <summary>
        /// An id is either present with a real answer or absent; None is never stored, and
        /// GetDontAskAgain returns None for absent ids.
        /// </summary>
        private static readonly Dictionary<string, MessageBoxResult> s_DontAskAgain = new Dictionary<string, MessageBoxResult>();

        public static MessageBoxResult GetDontAskAgain(string id)
        {
            lock (s_DontAskAgain)
            {
                MessageBoxResult result;
                // A null id gives None, so a box asked without an id is always shown.
                return id != null && s_DontAskAgain.TryGetValue(id, out result) ? result : MessageBoxResult.None;
            }
        }

        /// <summary>
        /// Stores the answer under the id; None forgets it.
        /// </summary>
        public static void SetDontAskAgain(string id, MessageBoxResult result)
        {
            lock (s_DontAskAgain)
            {
                // A null id reaches Dictionary.Remove or the indexer here, both of which throw
                // ArgumentNullException, so callers must pass an id.
                if (result == MessageBoxResult.None)
                {
                    s_DontAskAgain.Remove(id);
                }
                else
                {
                    s_DontAskAgain[id] = result;
                }
            }
        }

        /// <summary>
        /// The active window of the program, else its main window.
        /// </summary>
        public static Window GetActiveWindow()
        {
            Application app = Application.Current;
            if (app == null)
            {
                return null;
            }
            // The first active window in Application.Windows wins. If none is active, as while the
            // program is in the background, the main window is used, which may itself be null.
            foreach (Window window in app.Windows)
            {
                if (window.IsActive)
                {
                    return window;
                }
            }
            return app.MainWindow;
        }

        /// <summary>An OK box over the owner with no caption.</summary>
        public static MessageBoxResult Show(Window owner, string message)
        {
            return Show(owner, message, string.Empty);
        }

        public static MessageBoxResult Show(Window owner, string message, string caption)
        {
            // OK is the default answer, so Enter closes the box.
            return Show(owner, message, caption, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
        }

        public static MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button)
        {
            return Show(owner, message, caption, button, MessageBoxImage.None, MessageBoxResult.None);
        }

        public static MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return Show(owner, message, caption, button, image, MessageBoxResult.None);
        }

        public static MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button, MessageBoxResult defaultResult)
        {
            return Show(owner, message, caption, button, MessageBoxImage.None, defaultResult);
        }

        public static MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage image, Style style)
        {
            return Show(owner, message, caption, button, image, MessageBoxResult.None);
        }

        public static MessageBoxResult Show(Window owner, string message, string caption, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            // With no owner, the standard box has no parent window; a null from GetActiveWindow
            // ends here.
            if (owner == null)
            {
                return MessageBox.Show(message, caption, button, image, defaultResult);
            }
            return MessageBox.Show(owner, message, caption, button, image, defaultResult);
        }

        public static MessageBoxResult Show(string message, string caption, MessageBoxButton button)
        {
            return Show(message, caption, button, MessageBoxImage.None, MessageBoxResult.None);
        }

        public static MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage image)
        {
            return Show(message, caption, button, image, MessageBoxResult.None);
        }

        public static MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            return Show(GetActiveWindow(), message, caption, button, image, defaultResult);
        }

        public static MessageBoxResult Show(string message, string caption)
        {
            return Show(GetActiveWindow(), message, caption);
        }

        /// <summary>
        /// A box over the active window whose (first) button reads the given text.
        /// </summary>
        public static MessageBoxResult Show(string message, string caption, MessageBoxButton button, string buttonText)
        {
            // Only the first button takes buttonText: for OKCancel the buttons read the given text
            // and "Cancel".
            return ShowText(GetActiveWindow(), message, caption, button, MessageBoxResult.None, new string[] { buttonText });
        }

        /// <summary>
        /// A box with two buttons of the given texts: button1Text names the button of the negative
        /// answer (Cancel or No), button2Text the positive one. A box asked with a "don't ask again"
        /// id returns the stored answer instead.
        /// </summary>
        public static MessageBoxResult Show(string dontAskAgainId, Window owner, string message, string caption, MessageBoxButton button,
            MessageBoxResult defaultResult, string button1Text, string button2Text)
        {
            // A stored answer is returned without any box; this overload reads stored answers but
            // never stores one.
            MessageBoxResult stored = GetDontAskAgain(dontAskAgainId);
            if (stored != MessageBoxResult.None)
            {
                return stored;
            }
            // Texts go in answer order, positive first. With YesNo, button1Text "Stay" and
            // button2Text "Leave", the Yes button reads "Leave" and No reads "Stay". With
            // YesNoCancel, the Cancel button keeps its name.
            return ShowText(owner, message, caption, button, defaultResult, new string[] { button2Text, button1Text });
        }

        private static MessageBoxResult ShowText(Window owner, string message, string caption, MessageBoxButton button, MessageBoxResult defaultResult, string[] buttonTexts)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Text = message;
            textBlock.Margin = new Thickness(8);
            // The box is centred only when there is an owner, and is never topmost.
            return Show(owner, textBlock, caption, button, defaultResult, owner != null, false, buttonTexts);
        }

        /// <summary>
        /// A box that shows an element as its message, with the buttons under it.
        /// </summary>
        public static MessageBoxResult Show(Window owner, UIElement content, string caption, MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult, bool centerOwner, bool topmost)
        {
            return Show(owner, content, caption, button, defaultResult, centerOwner, topmost, null);
        }

        /// <summary>
        /// The buttons read the answers' names, or the given texts in the order of the answers.
        /// </summary>
        private static MessageBoxResult Show(Window owner, UIElement content, string caption, MessageBoxButton button, MessageBoxResult defaultResult, bool centerOwner, bool topmost, string[] buttonTexts)
        {
            Window window = new Window();
            window.Title = caption;
            window.SizeToContent = SizeToContent.WidthAndHeight;
            window.ResizeMode = ResizeMode.NoResize;
            window.Topmost = topmost;
            window.ShowInTaskbar = false;
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = centerOwner ? WindowStartupLocation.CenterOwner : WindowStartupLocation.Manual;
            }
            // Stays None unless a button is clicked, so closing the window by its title bar
            // returns None.
            MessageBoxResult result = MessageBoxResult.None;
            StackPanel buttons = new StackPanel();
            buttons.Orientation = Orientation.Horizontal;
            buttons.HorizontalAlignment = HorizontalAlignment.Right;
            int index = 0;
            foreach (MessageBoxResult answer in Answers(button))
            {
                Button b = new Button();
                // Button i takes buttonTexts[i] when that entry exists and is not null, otherwise
                // the answer's enum name, such as "OK" or "Yes". The index counts buttons in the
                // order Answers returns them.
                b.Content = buttonTexts != null && index < buttonTexts.Length && buttonTexts[index] != null ? buttonTexts[index] : answer.ToString();
                index++;
                b.MinWidth = 75;
                b.Margin = new Thickness(4);
                // With defaultResult None, or an answer not among the buttons, no button is the
                // default.
                b.IsDefault = answer == defaultResult;
                MessageBoxResult value = answer;
                // Each handler records its own answer and closes the window, which ends ShowDialog
                // below.
                b.Click += delegate { result = value; window.Close(); };
                buttons.Children.Add(b);
            }
            DockPanel panel = new DockPanel();
            // The buttons are added first and docked to the bottom, so the content, added last,
            // fills the space above them.
            DockPanel.SetDock(buttons, Dock.Bottom);
            panel.Children.Add(buttons);
            panel.Children.Add(content);
            window.Content = panel;
            // Blocks until the window closes, so result is read only after a button or the title
            // bar closed it.
            window.ShowDialog();
            return result;
        }

        /// <summary>
        /// A box over the main window that is not shown again once the user asked so.
        /// </summary>
        public static MessageBoxResult Show(string dontAskAgainId, MessageBoxResult dontAskAgainResult, string message, string caption)
        {
            // dontAskAgainResult also becomes the default button, so for OK the OK button takes
            // Enter.
            return Show(dontAskAgainId, dontAskAgainResult, GetActiveWindow(), message, caption, MessageBoxButton.OK, dontAskAgainResult);
        }

        public static MessageBoxResult Show(string dontAskAgainId, MessageBoxResult dontAskAgainResult, Window owner, string message, string caption,
            MessageBoxButton button)
        {
            return Show(dontAskAgainId, dontAskAgainResult, owner, message, caption, button, dontAskAgainResult);
        }

        public static MessageBoxResult Show(string dontAskAgainId, MessageBoxResult dontAskAgainResult, Window owner, string message, string caption,
            MessageBoxButton button, MessageBoxResult defaultResult)
        {
            return Show(dontAskAgainId, dontAskAgainResult, owner, message, caption, button, MessageBoxImage.None, defaultResult);
        }

        public static MessageBoxResult Show(string dontAskAgainId, MessageBoxResult dontAskAgainResult, Window owner, string message, string caption,
            MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            // Turns the check box on with no detail; its label is the string StringTranslator
            // returns for this key.
            return Show(dontAskAgainId, dontAskAgainResult, owner, message, caption, button, image, defaultResult, true,
                string.Empty, StringTranslator.GetString("BraverenMessageBox.DontAskAgain"));
        }

        /// <summary>
        /// A box that is not shown again once the user asked so: the answer is stored under the id.
        /// </summary>
        public static MessageBoxResult Show(string dontAskAgainId, MessageBoxResult dontAskAgainResult, Window owner, string message, string caption,
            MessageBoxButton button, MessageBoxImage image, MessageBoxResult defaultResult, bool dontAskAgain, string detail, string dontAskAgainText)
        {
            MessageBoxResult stored = GetDontAskAgain(dontAskAgainId);
            if (stored != MessageBoxResult.None)
            {
                return stored;
            }
            // Detail follows the message after one blank line; an empty or null detail leaves the
            // message alone.
            string text = string.IsNullOrEmpty(detail) ? message : message + "\n\n" + detail;
            if (!dontAskAgain)
            {
                // Without the check box the standard box is shown, and nothing is stored.
                return Show(owner, text, caption, button, image, defaultResult);
            }
            StackPanel content = new StackPanel();
            TextBlock textBlock = new TextBlock();
            textBlock.Text = text;
            textBlock.Margin = new Thickness(8);
            CheckBox checkBox = new CheckBox();
            checkBox.Content = dontAskAgainText;
            checkBox.Margin = new Thickness(8);
            content.Children.Add(textBlock);
            content.Children.Add(checkBox);
            // The built box is centred over the owner and not topmost.
            MessageBoxResult result = Show(owner, content, caption, button, image, defaultResult, true, false);
            // Stores only when the box was ticked and the answer equals dontAskAgainResult. With
            // Yes as that result, ticking and then clicking No stores nothing, so the box appears
            // again next time.
            if (checkBox.IsChecked == true && result == dontAskAgainResult)
            {
                SetDontAskAgain(dontAskAgainId, result);
            }
            return result;
        }

        private static IEnumerable<MessageBoxResult> Answers(MessageBoxButton button)
        {
            // OK and any other value get a single OK button. The order here fixes both the button
            // order and which entry of buttonTexts each button takes.
            switch (button)
            {
                case MessageBoxButton.OKCancel:
                    return new MessageBoxResult[] { MessageBoxResult.OK, MessageBoxResult.Cancel };
                case MessageBoxButton.YesNo:
                    return new MessageBoxResult[] { MessageBoxResult.Yes, MessageBoxResult.No };
                case MessageBoxButton.YesNoCancel:
                    return new MessageBoxResult[] { MessageBoxResult.Yes, MessageBoxResult.No, MessageBoxResult.Cancel };
                default:
                    return new MessageBoxResult[] { MessageBoxResult.OK };
            }
        }
    }
}
