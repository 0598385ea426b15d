using System;
using System.Diagnostics;
using System.Windows.Input;
using System.Windows.Threading;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Shows the wait cursor while the UI thread has been busy without a pause for longer than a
    /// delay: the dispatcher's operations are watched, and the cursor comes back once it is idle.
    /// </summary>
    public static class AutoWaitCursor
    {
        private static Dispatcher s_dispatcher;
        private static long s_delayMs;
        private static readonly Stopwatch s_busy = new Stopwatch();
        private static bool s_cursorSet;

        /// <summary>
        /// Starts watching the dispatcher of the calling (UI) thread; once only.
        /// </summary>
        public static void InitFromUIThread(int delayMs)
        {
            if (s_dispatcher != null)
            {
                return;
            }
            s_dispatcher = Dispatcher.CurrentDispatcher;
            s_delayMs = delayMs;
            s_dispatcher.Hooks.OperationStarted += OnOperationStarted;
            s_dispatcher.Hooks.DispatcherInactive += OnDispatcherInactive;
        }

        private static void OnOperationStarted(object sender, DispatcherHookEventArgs e)
        {
            if (!s_busy.IsRunning)
            {
                s_busy.Restart();
            }
            else if (!s_cursorSet && s_busy.ElapsedMilliseconds >= s_delayMs)
            {
                s_cursorSet = true;
                Mouse.OverrideCursor = Cursors.Wait;
            }
        }

        private static void OnDispatcherInactive(object sender, EventArgs e)
        {
            s_busy.Reset();
            if (s_cursorSet)
            {
                s_cursorSet = false;
                Mouse.OverrideCursor = null;
            }
        }
    }
}
