/*
 * Hooks the close and pin buttons found in its template and turns their clicks into its own
 * bubbling routed events. OnApplyTemplate moves the Click handlers from the old template parts to
 * the new ones. Each click handler marks the button's Click as handled before raising the matching
 * tab event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The tab item of ExtendedTabControl. Its close and pin buttons (the template's
    /// PART_CloseButton and PART_PinButton) raise CloseTabClick and PinButtonClick, with the tab
    /// item as the source, up to the tab control.
    /// </summary>
    public class ExtendedTabItem : TabItem
    {
        public static readonly RoutedEvent CloseTabClickEvent = EventManager.RegisterRoutedEvent(
            "CloseTabClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ExtendedTabItem));

        public static readonly RoutedEvent PinButtonClickEvent = EventManager.RegisterRoutedEvent(
            "PinButtonClick", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ExtendedTabItem));

        private ButtonBase _closeButton;
        private ButtonBase _pinButton;

        public event RoutedEventHandler CloseTabClick
        {
            add { AddHandler(CloseTabClickEvent, value); }
            remove { RemoveHandler(CloseTabClickEvent, value); }
        }

        public event RoutedEventHandler PinButtonClick
        {
            add { AddHandler(PinButtonClickEvent, value); }
            remove { RemoveHandler(PinButtonClickEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // A template can be applied more than once. Unhooking the previous buttons first keeps
            // a replaced button from still raising events.
            if (_closeButton != null)
            {
                _closeButton.Click -= OnCloseButtonClick;
            }
            if (_pinButton != null)
            {
                _pinButton.Click -= OnPinButtonClick;
            }
            _closeButton = GetTemplateChild("PART_CloseButton") as ButtonBase;
            _pinButton = GetTemplateChild("PART_PinButton") as ButtonBase;
            // A template that lacks either part is accepted, and that button simply raises
            // nothing.
            if (_closeButton != null)
            {
                _closeButton.Click += OnCloseButtonClick;
            }
            if (_pinButton != null)
            {
                _pinButton.Click += OnPinButtonClick;
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Marking the button's Click as handled stops it from bubbling further, so ancestors
            // see only CloseTabClick.
            e.Handled = true;
            RaiseEvent(new RoutedEventArgs(CloseTabClickEvent, this));
        }

        private void OnPinButtonClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
            // The source is this tab item, so a handler on the tab control can tell which tab's
            // pin was clicked.
            RaiseEvent(new RoutedEventArgs(PinButtonClickEvent, this));
        }
    }
}
