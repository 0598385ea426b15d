/*
 * Tab-focusable control that reports a video settings request as the bubbling VideoSettingsClicked
 * routed event. The click handler and the Return key both raise it, with this control as the
 * source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.Smart.Controls
{
    public partial class VideoSettingsButton : TabSelectionControl
    {
        public static readonly RoutedEvent VideoSettingsClickedEvent = EventManager.RegisterRoutedEvent(
                "VideoSettingsClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(VideoSettingsButton));

        public VideoSettingsButton()
        {
            InitializeComponent();
        }

        public event RoutedEventHandler VideoSettingsClicked
        {
            add { AddHandler(VideoSettingsClickedEvent, value); }
            remove { RemoveHandler(VideoSettingsClickedEvent, value); }
        }

        void OnVideoSettings_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(VideoSettingsClickedEvent, this));
        }
        
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Only Return raises the event. Other keys do nothing here, and e.Handled is never
            // set, so the key event keeps routing.
            if (e.Key == System.Windows.Input.Key.Return)
                RaiseEvent(new RoutedEventArgs(VideoSettingsClickedEvent, this));
        }
    }
}
