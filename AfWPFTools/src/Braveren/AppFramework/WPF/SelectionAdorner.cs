using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The routed event by which an item asks the selection adorner above it to select it.
    /// </summary>
    public static class SelectionAdorner
    {
        public static readonly RoutedEvent SelectEvent = EventManager.RegisterRoutedEvent(
            "Select", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SelectionAdorner));

        /// <summary>
        /// True on an element inside an item (such as an edit box) that takes its clicks itself:
        /// a click on it does not change the selection.
        /// </summary>
        public static readonly DependencyProperty IsManualSelectionClickProperty = DependencyProperty.RegisterAttached(
            "IsManualSelectionClick", typeof(bool), typeof(SelectionAdorner), new PropertyMetadata(false));

        /// <summary>
        /// False on an element that a click must not give the keyboard focus to its item; the
        /// selection adorner itself moves no focus.
        /// </summary>
        public static readonly DependencyProperty IsAdornedElementFocusEnabledProperty = DependencyProperty.RegisterAttached(
            "IsAdornedElementFocusEnabled", typeof(bool), typeof(SelectionAdorner), new PropertyMetadata(true));

        public static bool GetIsManualSelectionClick(DependencyObject element)
        {
            return (bool)element.GetValue(IsManualSelectionClickProperty);
        }

        public static void SetIsManualSelectionClick(DependencyObject element, bool value)
        {
            element.SetValue(IsManualSelectionClickProperty, value);
        }

        public static bool GetIsAdornedElementFocusEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsAdornedElementFocusEnabledProperty);
        }

        public static void SetIsAdornedElementFocusEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsAdornedElementFocusEnabledProperty, value);
        }

        /// <summary>
        /// Asks for the selection of the item under the mouse position.
        /// </summary>
        public class SelectEventArgs : RoutedEventArgs
        {
            public SelectEventArgs(RoutedEvent routedEvent)
                : base(routedEvent)
            {
            }

            public Point MousePosition { get; set; }
        }
    }
}
