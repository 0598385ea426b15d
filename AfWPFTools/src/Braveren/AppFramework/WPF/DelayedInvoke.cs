using System;
using System.Windows.Threading;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Runs an action once after a delay on a dispatcher; triggering again before it ran starts
    /// the delay anew with the new action.
    /// </summary>
    public class DelayedInvoke
    {
        private readonly DispatcherTimer _timer;
        private Action _action;

        public DelayedInvoke(Dispatcher dispatcher, DispatcherPriority priority)
        {
            _timer = new DispatcherTimer(priority, dispatcher);
            _timer.Tick += OnTick;
        }

        public void Trigger(TimeSpan delay, Action action)
        {
            _timer.Stop();
            _action = action;
            _timer.Interval = delay;
            _timer.Start();
        }

        private void OnTick(object sender, EventArgs e)
        {
            _timer.Stop();
            Action action = _action;
            _action = null;
            if (action != null)
            {
                action();
            }
        }
    }
}
