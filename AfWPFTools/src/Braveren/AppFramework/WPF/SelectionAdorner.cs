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
