using System;
using System.Windows.Threading;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Delivers a command sequence's notifications on the thread of a WPF dispatcher.
    /// </summary>
    public class WPFCommandNotificationDispatcher : ICommandNotificationDispatcher
    {
        private readonly Dispatcher _dispatcher;

        public WPFCommandNotificationDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public void BeginInvoke(Delegate d, object a, object b)
        {
            _dispatcher.BeginInvoke(d, a, b);
        }
    }
}
