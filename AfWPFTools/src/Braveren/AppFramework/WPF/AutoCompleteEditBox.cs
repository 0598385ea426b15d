/*
 * Adds a suggestion drop-down to a text box. Every text change filters AvailableItems into a list
 * shown in a popup under the box. A click in that list copies the item into the text, and Enter or
 * Escape raise TextAccepted or TextRejected. The popup and list are created once and shared by all
 * members: IsDropDownOpen and MaxDropDownHeight read and write them directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A text box that offers the available items that start with its text in a drop down. Its
    /// text is accepted with Enter and rejected with Escape.
    /// </summary>
    public class AutoCompleteEditBox : TextBox
    {
        private readonly Popup _popup = new Popup();
        private readonly ListBox _list = new ListBox();

        public AutoCompleteEditBox()
        {
            // Caps the list's height, so a long match list scrolls within 200 units instead of
            // growing the popup.
            MaxDropDownHeight = 200;
            _popup.Child = _list;
            _popup.PlacementTarget = this;
            _popup.Placement = PlacementMode.Bottom;
            _popup.StaysOpen = false;
            _list.MouseUp += delegate
            {
                if (_list.SelectedItem != null)
                {
                    Text = (string)_list.SelectedItem;
                    CaretIndex = Text.Length;
                    // Closing comes after setting Text because that set runs OnTextChanged. That
                    // call can reopen the popup when other items still extend the chosen one, as
                    // choosing "abc" while "abcd" is available.
                    IsDropDownOpen = false;
                }
            };
        }

        public event RoutedEventHandler TextAccepted;

        public event RoutedEventHandler TextRejected;

        public IEnumerable<string> AvailableItems { get; set; }

        public double MaxDropDownHeight
        {
            get { return _list.MaxHeight; }
            set { _list.MaxHeight = value; }
        }

        public bool IsDropDownOpen
        {
            get { return _popup.IsOpen; }
            set { _popup.IsOpen = value; }
        }

        /// <summary>
        /// Makes the box blink a few times to draw the eye to it.
        /// </summary>
        public void RaiseStartBlinking()
        {
            // Fades from 1.0 to 0.2 in 200 ms and back, three times: 1.2 s in all, ending at 1.0.
            DoubleAnimation blink = new DoubleAnimation(1.0, 0.2, new Duration(TimeSpan.FromMilliseconds(200)));
            blink.AutoReverse = true;
            blink.RepeatBehavior = new RepeatBehavior(3);
            BeginAnimation(OpacityProperty, blink);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            List<string> matches = new List<string>();
            if (AvailableItems != null && !string.IsNullOrEmpty(Text))
            {
                foreach (string item in AvailableItems)
                {
                    // The prefix test ignores case under the current culture, but the equality
                    // test is case-sensitive. So for text "ab" and items "Abc", "ab", "abc", "Abc"
                    // the matches are "Abc" and "abc": the exact "ab" and the repeated "Abc" are
                    // dropped.
                    if (item.StartsWith(Text, StringComparison.CurrentCultureIgnoreCase) && item != Text && !matches.Contains(item))
                    {
                        matches.Add(item);
                    }
                }
            }
            _list.ItemsSource = matches;
            // Opens only while the box holds keyboard focus, so setting Text from code on an
            // unfocused box fills the list without showing it.
            IsDropDownOpen = matches.Count > 0 && IsKeyboardFocusWithin;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Enter and Escape are consumed only when someone listens to the matching event;
            // otherwise they reach the text box like any other key.
            if (e.Key == Key.Enter && TextAccepted != null)
            {
                IsDropDownOpen = false;
                TextAccepted(this, new RoutedEventArgs());
                e.Handled = true;
            }
            else if (e.Key == Key.Escape && TextRejected != null)
            {
                IsDropDownOpen = false;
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
