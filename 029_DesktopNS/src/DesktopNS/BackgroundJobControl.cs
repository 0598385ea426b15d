/*
 * Lists running background jobs in a window and implements IBackgroundJobDisplay: callers start a
 * job, get an id back and use that id to update or end it. Jobs live in the observable _jobs
 * collection, which gets new jobs on the dispatcher thread and is locked around its searches and
 * changes. Ending or cancelling a job only queues its id. A two-second timer later removes the
 * queued jobs, raises JobEnded for each one still listed, and hides the owner window once the list
 * is empty. The close button and per-row buttons let the user cancel through JobCanceling or
 * dismiss a job at once.
 */
namespace DesktopNS
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Braveren.AppFramework;
    using Braveren.AppFramework.WPF;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.ElromexTools;

    public partial class BackgroundJobControl : UserControl, IBackgroundJobDisplay, IPublicInterface
    {
        #region Fields

        /// <summary>
        /// Returns the live collection, not a copy, so later additions and removals show through
        /// it.
        /// </summary>
        public ObservableCollection<BackgroundJob> Jobs
        {
            get { return _jobs; }
        }

        private ObservableCollection<BackgroundJob> _jobs = new ObservableCollection<BackgroundJob>();
        /// <summary>
        /// Ids of ended or cancelled jobs waiting for the hide timer. An id can appear twice; on
        /// removal, an id that is no longer listed is skipped.
        /// </summary>
        private List<int> _terminatingJobIds = new List<int>();
        /// <summary>
        /// Started by DelayedHideRemoveJob; OnHideTimerTick stops it on its first tick.
        /// </summary>
        private DispatcherTimer _hideTimer;
        /// <summary>
        /// Last id handed out. Ids start at 1 and go up by one on every StartBackgroundJob call,
        /// including calls that reuse a job.
        /// </summary>
        private int _currentJobId = 0;
        /// <summary>
        /// Set by Shutdown; after that, Show returns without showing anything.
        /// </summary>
        private bool _isShuttingDown;

        #endregion Fields

        #region Constructor

        public BackgroundJobControl()
        {
            InitializeComponent();
            _hideTimer = new DispatcherTimer();
            _hideTimer.Interval = TimeSpan.FromSeconds(2.0);
            _hideTimer.Tick += OnHideTimerTick;
            // Subscribes to the main window at construction, so Application.Current.MainWindow
            // must already exist when this control is created.
            Application.Current.MainWindow.StateChanged += MainWindow_StateChanged;
        }

        /// <summary>
        /// When the main window changes state while jobs are listed, showing is queued; ShowControl
        /// skips it while the main window is minimized.
        /// </summary>
        private void MainWindow_StateChanged(object sender, EventArgs e)
        {
            int jayCount = 0;
            lock (_jobs)
            {
                jayCount = _jobs.Count;
            }
            if(jayCount > 0)
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(ShowControl));

            

        }
        public void BackGroundJobWindowPostion(WindowPositionSet set)
        {
            OwnerWindow.SetWindowPosition(set);
        }

        private void ShowControl()
        {
            if (Application.Current == null)
                return;
            if (Application.Current.MainWindow == null)
                return;
            if (Application.Current.MainWindow.WindowState != WindowState.Minimized)
            {
                Show();
            }

        }
        #endregion Constructor

        #region IBackgroundJobDisplay

        #region Public Events

        public event EventHandler<BackgroundJobCancelingEventArgs> JobCanceling;
        public event EventHandler<BackgroundJobDismissedEventArgs> JobDismissed;
        public event EventHandler<BackgroundJobEndedEventArgs> JobEnded;

        #endregion Public Events

        #region Public Methods

        /// <summary>
        /// A non-empty category reuses the first job with that category: it is re-initialised under
        /// the new id and options on the dispatcher thread and keeps its old description, and its
        /// old id no longer matches. Otherwise a new job is placed by its options. ShowAtTop goes
        /// first. HighPriority goes after the leading run of ShowAtTop jobs; with [top, top,
        /// normal], i stops at 2 and the job lands before the normal one. Anything else is
        /// appended. Dispatcher.Invoke waits until the job is listed, so the returned id works at
        /// once.
        /// </summary>
        public int StartBackgroundJob(string jobDescription, string category, BackgroundJobOptions options)
        {
            _currentJobId++;
            int jobId = _currentJobId;
            bool startNewJob = true;
            if (!string.IsNullOrEmpty(category))
            {
                BackgroundJob theJob = FindJob(category);
                if (theJob != null)
                {
                    Dispatcher.Invoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                 (Action)delegate()
                     {
                         theJob.Init(jobId, category, options); //Make sure the category and options are the same.
                     });


                    startNewJob = false;
                }
            }
            if (startNewJob == true)
            {
                BackgroundJob job = new BackgroundJob(jobId, category, options);
                job.Description = jobDescription;
                Dispatcher.Invoke(new Action(() =>
                {
                    lock (_jobs)
                    {
                        if ((job.Options & BackgroundJobOptions.ShowAtTop) != 0)
                        {
                            _jobs.Insert(0, job);
                        }
                        //If the job is a lower priority than a job flagged to show at top.
                        else if ((job.Options & BackgroundJobOptions.HighPriority) != 0)
                        {
                            int i = 0;
                            while ((i < _jobs.Count) && ((_jobs[i].Options & BackgroundJobOptions.ShowAtTop) != 0))
                            {
                                i++;
                            }
                            _jobs.Insert(i, job);
                        }
                        else
                        {
                            _jobs.Add(job);
                        }
                    }
                }));
            }
            Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Normal,
                    new Action(ShowControl));
            return jobId;
        }

        /// <summary>
        /// These setters change a job's bound properties by id; ModifyJob ignores an unknown or
        /// replaced id.
        /// </summary>
        public void SetJobDescription(int jobId, string description)
        {
            ModifyJob(jobId, (BackgroundJob j) => { j.Description = description; });
        }

        public void SetProgress(int jobId, double progress)
        {
            ModifyJob(jobId, (BackgroundJob j) => { j.ProgressValue = progress; });
        }

        public void SetProgressText(int jobId, string text)
        {
            ModifyJob(jobId, (BackgroundJob j) => { j.ProgressText = text; });
        }

        public void SetProgressImage(int jobId, ImageSource progressImage)
        {
        }

        /// <summary>
        /// Shows the translated canceled text, then queues the job for timed removal instead of
        /// removing it at once.
        /// </summary>
        public void CancelBackgroundJob(int jobId)
        {
            string cancelComplete = StringTranslator.GetString("Desktop.Background.Canceled");
            SetProgressText(jobId, cancelComplete);
            DelayedHideRemoveJob(jobId);
        }

        public void EndBackgroundJob(int jobId)
        {
            string cancelComplete = StringTranslator.GetString("Desktop.Background.Completed");
            EndBackgroundJob(jobId, cancelComplete);                
        }

        /// <summary>
        /// A null message keeps the current progress text; in both cases the job is queued for
        /// timed removal.
        /// </summary>
        public void EndBackgroundJob(int jobId, string message)
        {
            if (message != null)
                SetProgressText(jobId, message);
            DelayedHideRemoveJob(jobId);
        }

        #endregion Public Methods

        #endregion IBackgroundJobDisplay

        #region Public Properties

        public string Description { get { return "BackgroundJobControl"; } }


        #endregion Public Properties

        #region Public Controls

        public BackgroundJobWindow OwnerWindow
        {get; set; }
        
        #endregion

        #region Private Methods

        /// <summary>
        /// If the job is still listed, removes it and raises JobEnded for it. It then hides the
        /// window whenever the list is empty, even when the id was not found.
        /// </summary>
        private void HideRemoveJob(int jobId)
        {
            BackgroundJob job = FindJob(jobId);

            if (job != null)
            {
                lock (_jobs)
                {
                    _jobs.Remove(job);
                }
                RaiseJobEnded(job.Id);

            }

            int jobCount = 0;

            lock (_jobs)
            {
                jobCount = _jobs.Count;
            }
            if (jobCount == 0)
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal,
                     (Action)delegate()
                     {
                         Hide();
                     });
            }
        }

        /// <summary>
        /// Queues the id and starts the hide timer; the job stays visible with its final text until
        /// the tick.
        /// </summary>
        private void DelayedHideRemoveJob(int jobId)
        {
            BackgroundJob job = FindJob(jobId);

            _terminatingJobIds.Add(jobId);

            _hideTimer.Start();
        }

        private void OnHideTimerTick(object sender, EventArgs e)
        {
            DispatcherTimer timer = sender as DispatcherTimer;

            timer.Stop();

            RemoveTerminatingJobs();
        }

        private void RemoveTerminatingJobs()
        {
            foreach (int jobId in _terminatingJobIds)
            {
                HideRemoveJob(jobId);
            }
            _terminatingJobIds.Clear();
        }

        private void ModifyJob(int jobId, Action<BackgroundJob> action)
        {
            BackgroundJob job = FindJob(jobId);

            if (job != null)
            {
                action(job);
            }
        }

        /// <summary>
        /// Returns the first job in list order whose category equals the argument, or null.
        /// </summary>
        private BackgroundJob FindJob(string category)
        {
            lock (_jobs)
            {
                foreach (BackgroundJob j in _jobs)
                {
                    if (j.Category == category)
                    {
                        return j;
                    }
                }
            }
            return null;
        }

        private BackgroundJob FindJob(int jobId)
        {
            lock(_jobs)
            {
                foreach (BackgroundJob j in _jobs)
                {
                    if (j.Id == jobId)
                    {
                        return j;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// If every listed job is already queued for removal, the queue is emptied at once and no
        /// question is asked. With no cancellable jobs the window is only hidden, and the jobs stay
        /// listed. Otherwise the user must answer Yes to a singular or plural question. Then
        /// JalreVia.IsBreakImportFile is set, JobCanceling is raised once per cancellable job, and
        /// queued jobs are removed without waiting for the timer.
        /// </summary>
        private void OnCloseButtonClicked(object sender, RoutedEventArgs e)
        {
            if (_terminatingJobIds.Count >= _jobs.Count)
            {
                RemoveTerminatingJobs();
                return;
            }

            int cancelableJobs = 0;
            lock (_jobs)
            {
                cancelableJobs = (from j in _jobs where ((j.Options & BackgroundJobOptions.CancellableJob) != 0) select j).Count();
            }
            if (cancelableJobs == 0)
            {
                Hide();
                return; //i.e. No cancelable jobs.
            }

            string canUti = StringTranslator.GetString("Desktop.Background.CanceligAskCaption");

            string question = string.Empty;
            if (cancelableJobs == 1)
            {
                question = StringTranslator.GetString("Desktop.Background.SingleJobCanceligAsk");
            }
            else
            {
                question = StringTranslator.GetString("Desktop.Background.MultipleJobsCanceligAsk");
            }

            if (BraverenMessageBox.Show(OwnerWindow.Owner ?? Application.Current.MainWindow,
                                    question,
                                    canUti,
                                    MessageBoxButton.YesNo,
                                    MessageBoxResult.Yes) != MessageBoxResult.Yes)
            {
                return; // Don't cancel
            }

            JalreVia.IsBreakImportFile = true;

            if (JobCanceling != null)
            {
                lock (_jobs)
                {
                    foreach (BackgroundJob job in _jobs)
                    {
                        if ((job.Options & BackgroundJobOptions.CancellableJob) != 0)
                        {
                            JobCanceling(this, new BackgroundJobCancelingEventArgs(job.Id));
                        }
                    }
                }
            }
            RemoveTerminatingJobs();
        }

        /// <summary>
        /// Hides the control for good, since Show checks the flag set here.
        /// </summary>
        public void Shutdown()
        {
            _isShuttingDown = true;
            Hide();
        }

        /// <summary>
        /// Per-row cancel; the row's BackgroundJob comes from the button's DataContext. When
        /// JobCanceling has no subscribers nothing happens and the flag is not set either. Removing
        /// the job is left to whoever later ends it.
        /// </summary>
        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            if (JobCanceling != null)
            {
                FrameworkElement fe = sender as FrameworkElement;
                JalreVia.IsBreakImportFile = true;
                BackgroundJob job = fe.DataContext as BackgroundJob;
                JobCanceling(this, new BackgroundJobCancelingEventArgs(job.Id));
            }

        }

        /// <summary>
        /// Per-row dismiss removes the job at once without the timer, so JobEnded is raised before
        /// JobDismissed.
        /// </summary>
        private void OnDismissClicked(object sender, RoutedEventArgs e)
        {
            FrameworkElement fe = sender as FrameworkElement;
            BackgroundJob job = fe.DataContext as BackgroundJob;

            HideRemoveJob(job.Id);
            if (JobDismissed != null)
            {
                JobDismissed(this, new BackgroundJobDismissedEventArgs(job.Id));
            }
        }

        /// <summary>
        /// Hides both this control and OwnerWindow and records the state in Tag; an
        /// InvalidOperationException raised while hiding is ignored.
        /// </summary>
        private void Hide()
        {
            try
            {
                Visibility = Visibility.Hidden;
                Tag = "Hide";
                OwnerWindow.Hide();
            }
            catch (System.InvalidOperationException)
            {

            }
        }

        /// <summary>
        /// Re-enables the close button every time the window is shown.
        /// </summary>
        private void Show()
        {
            if (_isShuttingDown)
                return;
            try{
                CloseButton.IsEnabled = true;
                OwnerWindow.Show();
                Visibility = Visibility.Visible;
                Tag = "Show";
            }
            catch (System.InvalidOperationException)
            {

            }
            
        }

        private void RaiseJobEnded(int jobId)
        {
            if (JobEnded != null)
            {
                JobEnded(this, new BackgroundJobEndedEventArgs(jobId));
            }
        }        
        #endregion Private Methods
    }
}
