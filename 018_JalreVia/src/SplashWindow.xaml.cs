/*
 * Shows the start-up splash. The constructor picks an edition-specific image, writes the version
 * line and sets up a one-second DispatcherTimer, while OnCompleted writes the product name and
 * starts that timer. Each tick advances a progress message and, through IsWindowActive, watches
 * for a process named STUDIO_DEFAULT_NAME whose main window has a real title. Once such a window
 * appears, the splash closes three ticks later. Without it, the splash closes at the fiftieth
 * tick, and a click on the image closes it at once.
 */
#region Using

using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Diagnostics;

using Braveren.AppFramework;


#endregion

namespace JalreVia
{
    /// <summary>
    /// Splash window class.
    /// </summary>
    public partial class SplashWindow : Window
    {
        public const string STUDIO_DEFAULT_NAME = "RalveTia";
        #region private member
        /// <summary>
        /// Seconds counted by the timer; MydispatcherTimer_Tick keys both the progress text and the
        /// closing on this value.
        /// </summary>
        int tick = 0;
        DispatcherTimer MydispatcherTimer;
        #endregion

        #region constructor  
        #region public constructor
        /// <summary>
        /// Initializes the splash window and prepares the progress timer.
        /// </summary>
        public SplashWindow()
        {
            InitializeComponent();
            SetSplashScreen();
            SetBuildNumber();

            MydispatcherTimer = new DispatcherTimer();
            MydispatcherTimer.Tick += new EventHandler(MydispatcherTimer_Tick);
            // One-second interval, so tick counts the seconds since OnCompleted started the timer.
            MydispatcherTimer.Interval = new TimeSpan(0, 0, 1);

            // Overrides the cursor for the whole application until Mouse.OverrideCursor is set
            // back.
            Mouse.OverrideCursor = Cursors.AppStarting;
        }
        #endregion



        #endregion

        #region events

        void OnLoaded(object sender, RoutedEventArgs e)
        {           
 
        }

        private void SetSplashScreen()
        {
            // PixieInit comes before any query and PixieFree after. The edition tests run in
            // order, so Ultimate wins over Plus, and any other result takes the standard image.
            Braveren.Pixie.CPixie pixie = new Braveren.Pixie.CPixie();
            pixie.PixieInit();

            if (pixie.IsStudioUltimate())
            {
                SplashScreen.Source = FindResource("RalveTia.splashscreen_ult") as ImageSource;
            }
            else if (pixie.IsStudioPlus())
            {
                SplashScreen.Source = FindResource("RalveTia.splashscreen_pls") as ImageSource;
            }
            else
            {
                SplashScreen.Source = FindResource("RalveTia.splashscreen_std") as ImageSource;
            }

            // Set About text color
            About.Foreground = new SolidColorBrush(Color.FromArgb(255, 186, 186, 186));
            // Set progress text color
            AppProgress.Foreground = new SolidColorBrush(Color.FromArgb(255, 205, 205, 205));
            Legal.Foreground = new SolidColorBrush(Color.FromArgb(255, 205, 205, 205));

            pixie.PixieFree();
        }

        void OnCompleted(object sender, EventArgs e)
        {
            string sAppID = string.Empty;
            string sAppVersion = string.Empty;
            string sBetaPeriod = string.Empty;
            bool bBetaBuild = false;
            
            Braveren.Pixie.CPixie pixie = new Braveren.Pixie.CPixie();
            pixie.PixieInit();
            pixie.GetProductID(ref sAppID);
            pixie.GetProductName(ref sAppVersion);
            // Any state other than bsNotBetaBuild counts as beta. The registry check below can
            // also turn beta on, but nothing turns it off.
            bBetaBuild = (Braveren.Pixie.BetaState.bsNotBetaBuild == pixie.GetBetaPeriod(ref sBetaPeriod)) ?  false : true;
            pixie.PixieFree();

            // An empty product name falls back to STUDIO_DEFAULT_NAME, which still gets the
            // localized beta suffix when needed.
            if (String.IsNullOrEmpty(sAppVersion))
            {
                sAppVersion = STUDIO_DEFAULT_NAME;
            }
            if (OSVersionUtil.IsBetaBuild(App.JalreViaRegPath))
            {
                bBetaBuild = true;
            }
            if (bBetaBuild == true)
                sAppVersion += " " + Application.Current.FindResource("JalreVia.Beta")?.ToString();

            About.Text = sAppVersion;

            AppProgress.Text = (string)Application.Current.FindResource("JalreVia.LoadingApp");       
            // The progress messages and the timeout only begin from here.
            MydispatcherTimer.Start();
        }

        private void SetBuildNumber()
        {
            string sTemp = "0";

            Braveren.Pixie.CPixie.GetBuildNumber(ref sTemp);
            Version nowVersion = new Version(sTemp);
            Version.Text = ((string)Application.Current.FindResource("JalreVia.Version")) + " " + nowVersion.ToString()
                                    + " " + "(64-" + ((string)Application.Current.FindResource("JalreVia.Bit")) + ")";
        }        

        void MydispatcherTimer_Tick(object sender, EventArgs e)
        {
            tick++;
            
                // The messages change at ticks 1, 5, 10, 15 and 20 and stay the same in between;
                // at tick 50 the window closes.
                switch (tick)
                {
                    case 1:
                        AppProgress.Text = (string)Application.Current.FindResource("JalreVia.LoadingApp");
                        break;
                    case 5:
                        AppProgress.Text = (string)Application.Current.FindResource("JalreVia.LoadingExtender");
                        break;
                    case 10:
                        AppProgress.Text = (string)Application.Current.FindResource("JalreVia.StartingApp");
                        break;
                    case 15:
                        AppProgress.Text = (string)Application.Current.FindResource("JalreVia.InitExtender");
                        break;
                    case 20:
                        AppProgress.Text = (string)Application.Current.FindResource("JalreVia.InitDatabase");
                        break;
                    case 50:
                        //time out exit
                        this.Close();
                        break;

                }
                // While tick is below 47, a titled window (result 3) moves tick to 47, so the next
                // three ticks reach 50 and close the splash.
                if (tick < 47)
                {
                   if (IsWindowActive(STUDIO_DEFAULT_NAME) == 3)
                       tick = 47;
                }


            // Asks WPF to re-evaluate the CanExecute state of commands on every tick.
            CommandManager.InvalidateRequerySuggested();
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Only the first process of that name whose title can be read decides the result: 1 means
        /// no main window, 2 a window titled "Braveren", and 3 any other title. It returns 0 when no
        /// process is found or every read throws.
        /// </summary>
        private int IsWindowActive(string ProcessName)
        {
            foreach (Process otherProcess in Process.GetProcessesByName(ProcessName))
            {
                try
                {
                    if (otherProcess.MainWindowTitle == "")//No window
                        return 1;
                    else if (otherProcess.MainWindowTitle == "Braveren")//Blank window
                        return 2;
                    else
                        return 3;
                }
                catch (System.Exception e)
                {
                    continue;
                }

            }

            return 0;
        }
        #endregion
    }
}	
