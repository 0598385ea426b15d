/*
 * Registers the bubbling routed event QueryParentControl, and the Add/Remove handler pair that
 * lets it be attached to elements, including from XAML.
 */
using System.Windows;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The attached event QueryParentControl, raised by a control and answered by a parent.
    /// </summary>
    public static class ParentControlQuery
    {
        /// <summary>
        /// Bubbling carries the query from the raising control up through its ancestors.
        /// </summary>
        public static readonly RoutedEvent QueryParentControlEvent = EventManager.RegisterRoutedEvent(
            "QueryParentControl", RoutingStrategy.Bubble, typeof(ParentControlQueryEventHandler), typeof(ParentControlQuery));

        public static void AddQueryParentControlHandler(DependencyObject element, ParentControlQueryEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            // Only UIElements can hold routed event handlers, so any other object is silently
            // ignored.
            if (uiElement != null)
            {
                uiElement.AddHandler(QueryParentControlEvent, handler);
            }
        }

        public static void RemoveQueryParentControlHandler(DependencyObject element, ParentControlQueryEventHandler handler)
        {
            UIElement uiElement = element as UIElement;
            if (uiElement != null)
            {
                uiElement.RemoveHandler(QueryParentControlEvent, handler);
            }
        }
    }
}
