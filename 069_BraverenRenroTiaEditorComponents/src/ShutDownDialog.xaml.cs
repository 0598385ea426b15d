/*
 * A countdown dialog that closes itself with a true result one minute after it loads, unless the
 * user cancels first. Cancelling closes it with false and, on close, raises the Cancel event.
 * System.Timers.Timer raises Elapsed on a thread-pool thread, so Timer_Elapsed sets DialogResult
 * through the dispatcher captured in the constructor. Closing stops the timer so it cannot fire
 * against the closed window.
 */
using System.Windows;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.Export
{
    public partial class ShutDownDialog : Window
    {
        private System.Timers.Timer _timer = new System.Timers.Timer();
        private System.Windows.Threading.Dispatcher _dispatcher;

        public ShutDownDialog()
        {
            InitializeComponent();
            // Captures the constructing thread's dispatcher. That thread must be the UI thread,
            // because Timer_Elapsed uses this dispatcher to touch the window.
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        }

        public event System.EventHandler Cancel;

        private void OnTopGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Window win = Window.GetWindow(this);
            win?.DragMove();
        }

        private void ShutDownWindow_Loaded(object sender, RoutedEventArgs e)
        {
            _timer.Interval = 60000; //60000 milliseconds == 1 minute
            _timer.Elapsed += Timer_Elapsed;
            _timer.Start();
        }

        private void ShutDownWindow_Closed(object sender, System.EventArgs e)
        {
            // Unhooks and stops a running timer, so a tick after close cannot try to set
            // DialogResult on a closed window.
            if (_timer.Enabled)
            {
                _timer.Elapsed -= Timer_Elapsed;
                _timer.Stop();
            }

            // A timeout sets DialogResult to true, so Cancel is raised only when the result is
            // false, such as after the Cancel button.
            if (DialogResult == false && Cancel != null)
            {
                Cancel(sender, e);
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e) { this.DialogResult = false; }

        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Invoke blocks the timer thread until the UI thread has set the result, and setting
            // it closes the dialog.
            _dispatcher.Invoke(() =>
            {
                this.DialogResult = true;
            });
        }
    }
}
