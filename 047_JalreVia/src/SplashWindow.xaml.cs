/*
 * Shows the product name and a sequence of loading messages while the launched program starts.
 * OnCompleted reads the product name and beta state through CPixie, adds the beta suffix, sets the
 * first message and starts a one-second timer. Each tick advances a counter that picks the message
 * and closes the window at tick 50, and polls the RenroTia process so the window can close early.
 * Clicking the image closes it at once.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Input;
using Braveren.Pixie;
using Braveren.AppFramework;

namespace JalreVia
{
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// Fallback shown when CPixie returns no product name.
        /// </summary>
        public const string STUDIO_DEFAULT_NAME = "RalveTia";

        /// <summary>
        /// Counts timer firings since the timer started, one per second; changed only in
        /// MydispatcherTimer_Tick.
        /// </summary>
        int tick;
        DispatcherTimer MydispatcherTimer;

        public SplashWindow()
        {
            InitializeComponent();
            MydispatcherTimer = new System.Windows.Threading.DispatcherTimer();
            MydispatcherTimer.Tick += new EventHandler(MydispatcherTimer_Tick);
            MydispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            // Mouse.OverrideCursor applies the AppStarting cursor application-wide, not just over
            // this window.
            Mouse.OverrideCursor = Cursors.AppStarting;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
           
        }

        private void OnCompleted(object sender, EventArgs e)
        {
            String sID = string.Empty;
            String studioProductName = string.Empty;
            String endDateStr = string.Empty;
            bool bBeta = false;

            // PixieInit comes before the queries and PixieFree after them; any beta result other
            // than BP_NOTBETA counts as beta.
            CPixie pixieApi = new CPixie();
            pixieApi.PixieInit();
            pixieApi.GetProductID(ref sID);
            pixieApi.GetProductName(ref studioProductName);
            bBeta = (pixieApi.GetBetaPeriod(ref endDateStr) != BetaState.BP_NOTBETA);
            pixieApi.PixieFree();

            if (String.IsNullOrEmpty(studioProductName))
                studioProductName = STUDIO_DEFAULT_NAME;

            // check for beta build
            if (OSVersionUtil.IsBetaBuild(App.JalreViaRegPath))
                bBeta = true;

            if (bBeta)
            {
                studioProductName += " " + Application.Current.FindResource("JalreVia.Beta");
            }
            About.Text = studioProductName;

            AppProgress.Text = (String)Application.Current.FindResource("JalreVia.LoadingApp");
            // The timer is started only here, so ticking begins once OnCompleted has run.
            MydispatcherTimer.Start();
        }

        private void MydispatcherTimer_Tick(object sender, EventArgs e)
        {
            tick++;
            // Messages change at ticks 5, 10, 15 and 20, that is after roughly that many seconds;
            // tick 1 repeats the text set in OnCompleted.
            switch(tick)
            {
                case 1:
                    AppProgress.Text = (String)Application.Current.FindResource("JalreVia.LoadingApp");
                    break;
                case 5:
                    AppProgress.Text = (String)Application.Current.FindResource("JalreVia.LoadingExtender");
                    break;
                case 10:
                    AppProgress.Text = (String)Application.Current.FindResource("JalreVia.StartingApp");
                    break;
                case 15:
                    AppProgress.Text = (String)Application.Current.FindResource("JalreVia.InitExtender");
                    break;
                case 20:
                    AppProgress.Text = (String)Application.Current.FindResource("JalreVia.InitDatabase");
                    break;
                case 50:
                    Close();
                    break;
            }

            // Once the editor has a titled main window other than "Braveren", tick jumps to 47 so the
            // window closes about 3 s later. Messages due after that tick are skipped.
            if (tick < 47)
            {
                int splashWnd = IsWindowActive("RenroTia");
                if (splashWnd == 3)
                {
                    tick = 47;
                }
            }

            // Asks WPF to re-evaluate command CanExecute state on each tick.
            CommandManager.InvalidateRequerySuggested();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Only the first process that can be read is judged. The result is 0 for none, 1 for an
        /// empty title, 2 for "Braveren" and 3 for any other title.
        /// </summary>
        private int IsWindowActive(string ProcessName)
        {
            System.Diagnostics.Process[] aProcessList;

            aProcessList = System.Diagnostics.Process.GetProcessesByName(ProcessName);
            foreach (System.Diagnostics.Process proc in aProcessList)
            {
                try
                {
                    if (proc.MainWindowTitle == "")
                    {
                        return 1;
                    }

                    if (proc.MainWindowTitle == "Braveren")
                    {
                        return 2;
                    }
                    return 3;
                }
                catch (Exception)
                {
                    continue;
                }
            }
            return 0;
        }
    }
}
