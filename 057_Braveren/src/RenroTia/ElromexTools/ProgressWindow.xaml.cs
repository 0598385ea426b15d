/*
 * Progress dialog that binds to itself. Callers set Progress, ProgressText and TaskDescription,
 * and each change is raised on the window's dispatcher thread even when the setter runs on another
 * thread. Reaching 100 closes the window with DialogResult true, and any other close raises
 * Cancel. Load forwards the window's Loaded event so a caller can start work once the window has
 * loaded.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.ElromexTools
{
    public partial class ProgressWindow : BraverenWindow, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        #region Event Handling
        public event EventHandler Load;
        public event EventHandler Cancel;
        #endregion

        #region Fields
        private double _progress;
        private string _progressText;
        private string _taskDescription;
        /// <summary>
        /// Set in OnClosed so that a queued CloseSuccess which runs after the window has already
        /// closed does nothing.
        /// </summary>
        private bool _closed;
        #endregion

        public double Progress
        {
            get
            {
                return _progress;
            }
            set
            {
                // Only real changes notify; for example, setting 40 twice raises one notification.
                if (value != _progress)
                {
                    _progress = value;
                    Notify("Progress");

                    // Any value of 100 or more triggers the close. It is queued with BeginInvoke,
                    // so the setter returns first and the close runs on the dispatcher thread
                    // whichever thread set the value.
                    if (_progress >= 100)
                    {
                        this.Dispatcher.BeginInvoke(new Action(this.CloseSuccess));
                    }
                }
            }
        }

        public string ProgressText
        {
            get
            {
                return _progressText;
            }
            set
            {
                if (value != _progressText)
                {
                    _progressText = value;
                    Notify("ProgressText");
                }
            }
        }

        public string TaskDescription
        {
            get
            {
                return _taskDescription;
            }
            set
            {
                if (value != _taskDescription)
                {
                    _taskDescription = value;
                    Notify("TaskDescription");
                }
            }
        }

        /// <summary>
        /// Whether the window offers its close (cancel) button.
        /// </summary>
        public bool IsCloseWndVisible
        {
            get { return cancelButton.Visibility == Visibility.Visible; }
            set { cancelButton.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        #region Private Methods
        private void Notify(string propertyName)
        {
            var h = PropertyChanged;
            if (h == null)
                return;

            var args = new PropertyChangedEventArgs(propertyName);
            // Off the dispatcher thread the handler runs through a blocking Invoke, so the setter
            // waits until listeners have handled the change.
            if (this.Dispatcher.CheckAccess())
                h(this, args);
            else
                this.Dispatcher.Invoke(h, this, args);
        }

        private void CloseSuccess()
        {
            // Several values at or above 100, such as 100 and then 101, each queue a close;
            // _closed turns the later ones into no-ops.
            if (_closed)
                return;
            this.DialogResult = true;
            this.Close();
        }
        #endregion

        public ProgressWindow(string windowTitle, string taskDescription)
        {
            InitializeComponent();

            if (this.Title != null)
                this.Title = windowTitle;

            // The owner is the application's main window, so this window stays in front of it.
            this.Owner = Application.Current.MainWindow;

            TaskDescription = taskDescription;
            if (cancelButton.IsDefault)
                cancelButton.Focus();

            this.Loaded += OnLoaded;
            // With the window as its own DataContext, XAML bindings read the three notifying
            // properties directly.
            this.DataContext = this;
        }

        private void OnLoaded(object sender, EventArgs e)
        {
            if (Load != null) Load(sender, e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // In this class DialogResult becomes true only in CloseSuccess, so a close by any
            // other path raises Cancel.
            if (this.DialogResult != true) // If Closed by pressing cancel
            {
                if (Cancel != null) Cancel(this, new EventArgs());
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            _closed = true;
            base.OnClosed(e);
        }
    }
}
