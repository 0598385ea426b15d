/*
 * Detects clicks on any UIElement. The first handler added creates a ClickTracker, stored in a
 * private attached property of that element, and later handlers join the same tracker. The tracker
 * remembers where the mouse went down and with which button. On the matching release within the
 * drag distance, it raises Click with the element as sender.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Tells of clicks on an element: a button pressed and released on it without a drag in
    /// between (less than the system's drag distance), also where the element handles the mouse
    /// events itself.
    /// </summary>
    public static class MouseEventsHelper
    {
        private static readonly DependencyProperty ClickTrackerProperty = DependencyProperty.RegisterAttached(
            "ClickTracker", typeof(ClickTracker), typeof(MouseEventsHelper));

        public static void AddMouseClickHandler(UIElement element, EventHandler<MouseClickHelperEventArgs> handler)
        {
            ClickTracker tracker = (ClickTracker)element.GetValue(ClickTrackerProperty);
            if (tracker == null)
            {
                tracker = new ClickTracker(element);
                element.SetValue(ClickTrackerProperty, tracker);
            }
            tracker.Click += handler;
        }

        public static void RemoveMouseClickHandler(UIElement element, EventHandler<MouseClickHelperEventArgs> handler)
        {
            ClickTracker tracker = (ClickTracker)element.GetValue(ClickTrackerProperty);
            if (tracker != null)
            {
                // The tracker stays attached to the element after its last handler is removed.
                tracker.Click -= handler;
            }
        }

        private class ClickTracker
        {
            private readonly UIElement _element;
            private Point? _pressPoint;
            private MouseButton _button;

            public event EventHandler<MouseClickHelperEventArgs> Click;

            public ClickTracker(UIElement element)
            {
                _element = element;
                // Passing true means the tracker receives mouse events even after the element or a
                // child has marked them handled.
                element.AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(OnMouseDown), true);
                element.AddHandler(UIElement.MouseUpEvent, new MouseButtonEventHandler(OnMouseUp), true);
            }

            private void OnMouseDown(object sender, MouseButtonEventArgs e)
            {
                _pressPoint = e.GetPosition(_element);
                // A later press of another button replaces the one recorded.
                _button = e.ChangedButton;
            }

            private void OnMouseUp(object sender, MouseButtonEventArgs e)
            {
                if (_pressPoint == null || e.ChangedButton != _button)
                {
                    return;
                }
                Vector moved = e.GetPosition(_element) - _pressPoint.Value;
                // The press is forgotten on every matching release, so one press yields at most
                // one click.
                _pressPoint = null;
                EventHandler<MouseClickHelperEventArgs> handler = Click;
                // Movement on both axes must stay under the system drag distances. If those were
                // 4, a move of (2, 1) would be a click and a move of (5, 0) would not.
                if (handler != null &&
                    Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
                {
                    handler(_element, new MouseClickHelperEventArgs(e));
                }
            }
        }
    }
}
