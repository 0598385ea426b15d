/*
 * Shows a large white number centred in its area and lowers it once a second with a
 * DispatcherTimer, which ticks on the UI thread. CountdownStart sets the start and last values and
 * makes the control visible; one tick after the last value appears, the control hides and the
 * static event is raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// Counts down once a second over the preview before a pan-and-zoom recording starts
    /// (Normal: 3 to 1; FivetoZero: 5 to 0), then hides and raises PAZCountdownCallBackEvent.
    /// </summary>
    public class CountdownControl : UserControl
    {
        public enum CountdownView
        {
            Normal,
            FivetoZero
        }

        /// <summary>
        /// Static, so the finish of every instance is reported to the same subscribers.
        /// </summary>
        public static event Action PAZCountdownCallBackEvent;

        private TextBlock _text;
        private DispatcherTimer _timer;
        private int _count;
        private int _last;

        public CountdownControl()
        {
            _text = new TextBlock();
            _text.FontSize = 48;
            _text.Foreground = Brushes.White;
            _text.HorizontalAlignment = HorizontalAlignment.Center;
            _text.VerticalAlignment = VerticalAlignment.Center;
            Content = _text;
            Visibility = Visibility.Collapsed;
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromSeconds(1);
            _timer.Tick += Timer_Tick;
        }

        public void CountdownStart(CountdownView view)
        {
            // Stopping first lets a new start restart a countdown already running. Example: Normal
            // shows 3, then 2 and 1 on the first two ticks, and hides on the third tick, about
            // three seconds after the start.
            _timer.Stop();
            _count = view == CountdownView.FivetoZero ? 5 : 3;
            _last = view == CountdownView.FivetoZero ? 0 : 1;
            _text.Text = _count.ToString();
            Visibility = Visibility.Visible;
            _timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            if (_count > _last)
            {
                _count--;
                _text.Text = _count.ToString();
                return;
            }
            _timer.Stop();
            Visibility = Visibility.Collapsed;
            if (PAZCountdownCallBackEvent != null)
            {
                PAZCountdownCallBackEvent();
            }
        }
    }
}
