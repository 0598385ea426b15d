/*
 * A bordered text label with two dependency properties, Text and IsActive. Their change callbacks
 * copy the new values into the single TextBlock child and into the border's Visibility, so binding
 * to either property updates the display.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// The box beside the library's scroll bar that names the group in the middle of the view.
    /// It is shown while IsActive is set.
    /// </summary>
    internal class ScrollBox : Border
    {
        /// <summary>
        /// The null default leaves the TextBlock empty until Text is first set.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(ScrollBox), new PropertyMetadata(null, OnTextChanged));

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(ScrollBox), new PropertyMetadata(false, OnIsActiveChanged));

        private readonly TextBlock _textBlock = new TextBlock();

        public ScrollBox()
        {
            Child = _textBlock;
            // Starts collapsed because IsActive defaults to false, and its callback only runs when
            // the value changes.
            Visibility = Visibility.Collapsed;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollBox)d)._textBlock.Text = (string)e.NewValue;
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ScrollBox)d).Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
