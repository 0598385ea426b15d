using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Smart
{
    public class MyListBoxItem : ListBoxItem
    {
        public bool RejectMouseUpBehaviour { set { _rejectMouseUpBehaviour = value; } }
        public bool _rejectMouseUpBehaviour;

        #region Logic for MouseClickClickEvent
        /// <summary>
        /// Class has to realize separate event for Mouse Left Button click  and double click
        /// </summary>

        #region MouseLeftButtonClick event

        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        public static readonly RoutedEvent MouseLeftButtonClickEvent = EventManager.RegisterRoutedEvent(
            "MouseLeftButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MyListBoxItem));

        // Provide CLR accessors for the event
        public event RoutedEventHandler MouseLeftButtonClick
        {
            add { AddHandler(MouseLeftButtonClickEvent, value); }
            remove { RemoveHandler(MouseLeftButtonClickEvent, value); }
        }

        #endregion MouseLeftButtonClick event

        #region MouseLeftButtonDClick event

        // Create a custom routed event by first registering a RoutedEventID
        // This event uses the bubbling routing strategy
        public static readonly RoutedEvent MouseLeftButtonDClickEvent = EventManager.RegisterRoutedEvent(
            "MouseLeftButtonDClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(MyListBoxItem));

        // Provide CLR accessors for the event
        public event RoutedEventHandler MouseLeftButtonDClick
        {
            add { AddHandler(MouseLeftButtonDClickEvent, value); }
            remove { RemoveHandler(MouseLeftButtonDClickEvent, value); }
        }

        #endregion MouseLeftButtonDClick event

        /// <summary>
        /// Mouse Enter kills MouseLeftButtonClick
        /// </summary>
        /// <param name="e">ok</param>
        protected override void OnMouseEnter(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Left Mouse Button is to trigger manual click event
        /// </summary>
        /// <param name="e">original e</param>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // A double click first raises Click on ClickCount 1, then DClick on ClickCount 2. Base
            // handling, and with it selection on press, is skipped.
            if(e.ClickCount == 1)
                RaiseEvent(new RoutedEventArgs(MouseLeftButtonClickEvent, this));
            if (e.ClickCount == 2)
                RaiseEvent(new RoutedEventArgs(MouseLeftButtonDClickEvent, this));
        }
        /// <summary>
        /// We need to skip afterclick behaviour 
        /// </summary>
        /// <param name="e">ok</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // Selection runs on button release by calling the base press handler, unless a
            // one-shot flag suppresses it. The flag is then cleared, so it covers only one
            // release.
            if (!_rejectMouseUpBehaviour)
            base.OnMouseLeftButtonDown(e);
            _rejectMouseUpBehaviour = false;
        }

        #endregion Logic for MouseClickClickEvent
    }
}
