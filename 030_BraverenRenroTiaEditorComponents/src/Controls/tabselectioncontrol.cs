/*
 * Base for keyboard- and mouse-selectable tab items. While one has focus, TabSelectionBrush shows
 * the skin focus brush, and it goes back to transparent when focus leaves. A press of the mouse
 * and a gain of keyboard focus both raise the bubbling TabSelectionControlGotFocus event, so an
 * ancestor can track which item is active.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    public abstract class TabSelectionControl : UserControl
    {
        Brush _defaultBrush;
        Brush _focusBrush;

        public static readonly RoutedEvent TabSelectionControlGotFocusEvent = EventManager.RegisterRoutedEvent(
            "TabSelectionControlGotFocus", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TabSelectionControl));

        public static readonly DependencyProperty TabSelectionBrushProperty =
            DependencyProperty.Register("TabSelectionBrush", typeof(Brush), typeof(TabSelectionControl),
            new FrameworkPropertyMetadata(Brushes.Transparent));

        public Brush TabSelectionBrush
        {
            get { return (Brush)GetValue(TabSelectionBrushProperty); }
            set { SetValue(TabSelectionBrushProperty, value); }
        }

        /// <summary>
        /// Both brushes are loaded only when the template is applied. Focus that arrives earlier
        /// sets TabSelectionBrush to null. Application.Current.FindResource throws if the skin key
        /// is missing.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _focusBrush = (Brush)Application.Current.FindResource("SkinMenuTextLightBrush");
            _defaultBrush = Brushes.Transparent;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            TabSelectionBrush = _focusBrush;
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            TabSelectionBrush = _defaultBrush;
            base.OnLostFocus(e);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            // The event is raised on every preview mouse press, even when the control already has
            // focus, and it is raised after base handling.
            RaiseEvent(new RoutedEventArgs(TabSelectionControlGotFocusEvent, this));
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            // A click that also moves keyboard focus may raise the event twice, once from each
            // path.
            RaiseEvent(new RoutedEventArgs(TabSelectionControlGotFocusEvent, this));
        }

        public event RoutedEventHandler TabSelectionControlGotFocus
        {
            add { AddHandler(TabSelectionControlGotFocusEvent, value); }
            remove { RemoveHandler(TabSelectionControlGotFocusEvent, value); }
        }
    }
}
