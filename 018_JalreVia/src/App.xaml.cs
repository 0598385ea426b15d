/*
 * Acts as a launcher. The constructor runs a chain of start-up checks and, when they pass, shows
 * the splash window, starts the editor executable named by JalreViaNGExeName from the launcher's
 * own folder, and kicks off helper processes. Each check may clear _CanStart and call Shutdown,
 * and every later stage tests that flag, since Shutdown does not end the constructor. Command-line
 * switches parsed into the private flags choose the path: -init waits for the editor to start and
 * exit, -restart waits for an earlier editor to go away first, and -onlysplash skips the editor
 * launch.
 */
using System;
using System.Data;
using System.Windows;

using System.Threading;
using System.Diagnostics;
using System.Management;
using System.Security;
using System.Runtime.InteropServices;
using System.Reflection;
using Braveren.Pixie;
using Braveren.AppFramework;
using Microsoft.Win32;

namespace JalreVia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Registry path under HKLM\SOFTWARE that holds the WER flag and the Install\Language ID
        /// value. It is also passed to OSVersionUtil.IsBetaBuild here and by the splash window.
        /// </summary>
        public static string JalreViaRegPath = "Braveren\\Studio 25";
        public static string JalreViaAppName  = "RalveTia";
        /// <summary>
        /// Process name that marks another running launcher; the constructor stops when more than
        /// one process carries it.
        /// </summary>
        public static string JalreViaExeName  = "Splash";
        /// <summary>
        /// Names both the editor process that is searched for and, with .exe appended, the file
        /// started from the launcher's folder.
        /// </summary>
        public static string JalreViaNGExeName = "RenroTia";

        /// <summary>
        /// Full registry path, hive included, that IsWin10TP reads for the CurrentVersion value.
        /// </summary>
        public static string OSVersionKey = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion";

        #region
        // P2.5 Cleanup: .Net Framework 4.7.2 is not working in Win10TP,
        // so we require 4.8 in Win10TH or earlier
        private const string NetVersionKey      = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";
        /// <summary>
        /// Lowest Release DWORD under NetVersionKey that lets the editor start; a smaller value
        /// shows a restart message instead.
        /// </summary>
        private const int Net48VersionValue     = 528040;
        #endregion

        #region Members
        //Commited as a fix for upgrading
        private bool _initMode                  = false;
        /// <summary>
        /// Set by -onlysplash. The splash and the background helpers still run, but the screen
        /// checks and the editor launch are skipped.
        /// </summary>
        private bool _OnlySplash                = false;
        /// <summary>
        /// Set by -restart. The running-editor check and the mutex check are skipped, and the
        /// launcher waits for an earlier editor process to exit before starting a new one.
        /// </summary>
        private bool _StartMe                   = false;
        /// <summary>
        /// Cleared by -nosplash and by -init.
        /// </summary>
        private bool _showSpash                 = true;
        /// <summary>
        /// Gate for every stage of the constructor. It only ever changes from true to false, so
        /// once a check fails nothing later runs.
        /// </summary>
        private bool _CanStart                  = true;

        #region Import Win32 apis
        [DllImport("user32.dll")]
        static extern int GetSystemMetrics(int nIndex);

        [DllImport("User32.dll")]
        static extern IntPtr GetDC(HandleRef hWnd);

        [DllImport("User32.dll")]
        static extern int ReleaseDC(HandleRef hWnd, HandleRef hDC);

        [DllImport("GDI32.dll")]
        static extern int GetDeviceCaps(HandleRef hDC, int nIndex);

        [DllImport("User32.dll")]
        static extern int SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll")]
        static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// SetLastError = true is what lets Marshal.GetLastWin32Error report ERROR_ALREADY_EXISTS
        /// after CreateMutex; without it the check would read an unrelated code.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, bool bInitialOwner, string lpName);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hMutex);

        public const int ERROR_ALREADY_EXISTS = 0xB7;

        /// <summary>
        /// Index values passed to GetDeviceCaps by the screen check.
        /// </summary>
        private const int HORZRES           = 8;
        private const int VERTRES           = 10;
        private const int BITSPIXEL         = 12;
        private const int DESKTOPVERTRES    = 117;
        private const int DESKTOPHORZRES    = 118;

        #endregion

        #endregion

        /// <summary>
        /// Checks the environment, shows the splash and starts the main application.
        /// </summary>
        public App()
        {
            // Parsed first so that the switches and the UI culture are in place before any
            // resource is loaded or any check runs.
            ParseCommandline();

            InitializeComponent();

            // Counts processes named JalreViaExeName. With more than one running, another launcher
            // is already active, so this one stops.
            if (GetProcessCount(JalreViaExeName, false, false) > 1)
            {
                _CanStart = false;
                Current.Shutdown();
            }
            if (_CanStart == true)
            {
                ParseCommandline();
                // Unless -onlysplash or -restart is given, an editor that is already running is
                // brought to the front instead of starting a second one. GetProcessCount returns 0
                // after killing an editor that is not responding, so in that case the launch goes
                // on and a new editor replaces the hung one.
                if ((false == _OnlySplash) && (false == _StartMe) &&
                    GetProcessCount(JalreViaNGExeName, true, true) > 0)
                {
                    // The error is shown only when the running editor's owner differs from the
                    // current user name; either way this launcher stops.
                    if (IsProcessOwnerDifferFromCurrent(JalreViaNGExeName))
                    {
                        MessageBox.Show((string)FindResource("JalreVia.Message15"), (string)FindResource("JalreVia.Message4"), MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    Current.Shutdown();
                    _CanStart = false;
                }
            }
                     
            if (_CanStart == true && _StartMe == false)
            {
                IntPtr mutexHandle = new System.IntPtr(0);
                IntPtr dummyGlobalMutexOut = new System.IntPtr(0);

                // Requests initial ownership of a named mutex. ERROR_ALREADY_EXISTS means a mutex
                // of that name was already open somewhere else. Otherwise the handle is closed at
                // once, so this launcher holds no claim on the name after the check.
                dummyGlobalMutexOut = CreateMutex(mutexHandle, true, "GlobalStudioInstance");

                //to check if it has been created before:
                if (Marshal.GetLastWin32Error() == ERROR_ALREADY_EXISTS)
                {
                    //show a message:
                    MessageBox.Show((string)FindResource("JalreVia.Message3"), (string)FindResource("JalreVia.Message4"), MessageBoxButton.OK, MessageBoxImage.Error);
                    Current.Shutdown();
                    _CanStart = false;
                }
                else
                {
                    // close the mutex haldle
                    CloseHandle(dummyGlobalMutexOut);
                }

            }
            if (_CanStart == true && _OnlySplash == false)
            {
                // The display and OS checks run only outside -init mode.
                if (_initMode == false)
                {
                    // Check the screen size.
                    GetSystemMetrics(0);
                    HandleRef hWndScreen = new HandleRef(null, IntPtr.Zero);
                    // GetDC with a null window handle returns the device context of the whole
                    // screen. It must be handed back with ReleaseDC once the capabilities are
                    // read.
                    HandleRef hds = new HandleRef(null, GetDC(hWndScreen));
                    int bitPerPel = GetDeviceCaps(hds, BITSPIXEL);
                    int xres = GetDeviceCaps(hds, DESKTOPHORZRES);
                    int yres = GetDeviceCaps(hds, DESKTOPVERTRES);
                    xres = GetDeviceCaps(hds, HORZRES);
                    yres = GetDeviceCaps(hds, VERTRES);
                    ReleaseDC(hWndScreen, hds);

                    // Any colour depth other than 32 bits per pixel stops the launch.
                    if (bitPerPel != 32)
                    {
                        MessageBox.Show((string)FindResource("JalreVia.Message5"), (string)FindResource("JalreVia.Message6"), MessageBoxButton.OK, MessageBoxImage.Error);
                        _CanStart = false;
                    }

                    // Uses the HORZRES and VERTRES values, which replace the DESKTOP values read
                    // just before. This is only a warning: for example, 1024 x 576 warns because
                    // 576 < 600, and the launch still continues.
                    if (xres < 1024 || yres < 600)
                    {
                        string strRes = (string)FindResource("JalreVia.Message13") + " = " + xres.ToString() + " x " + yres.ToString();
                        MessageBox.Show((string)FindResource("JalreVia.Message11"), strRes, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    var osVersion = System.Environment.OSVersion.Version;
                    // Refuses version 6.0 builds below 6002; every other version passes this test.
                    if (osVersion.Major == 6 && osVersion.Minor == 0 && osVersion.Build < 6002)
                    {
                        MessageBox.Show((string)FindResource("JalreVia.Message16"), (string)FindResource("JalreVia.Message17"), MessageBoxButton.OK, MessageBoxImage.Error);
                        _CanStart = false;


                    }
                }

                // The depth and OS failures above only cleared the flag, so Shutdown is requested
                // here.
                if (_CanStart == false)
                {//exit app if screen size can't meet reqirement
                    Current.Shutdown();
                }
            }
            if (_CanStart == true)
            {
                _CanStart = IsOSVersionCheckPassed();
            }

            if (_CanStart == true)
            {
                int count = 0;

                // Create the startup window
                if (this._showSpash == true)
                {
                    SplashWindow wndSplash = new SplashWindow();

                    wndSplash.Show();
                }
                // If restart is requested, we can never start the provider during retrieve phase. Instead we wait for sercie area process to launch it again (about 2 minutes)
                if (_StartMe == true)
                {
                    // Waits one second, then polls each second until no editor process remains.
                    // count++ compares the old value, so the loop gives up after 121 more sleeps,
                    // about two minutes, and the launch then continues anyway.
                    count = 0;
                    System.Threading.Thread.Sleep(1000);
                    while (true)
                    {
                        if (0 == GetProcessCount(JalreViaNGExeName, false, false))     //affinity.exe
                              break;
                        System.Threading.Thread.Sleep(1000);
                        if (count++ >= 120)         //wait 120 secs
                            break;
                    }   // while (1)
                }  //_StartMe==true

                // Start the process
                string str;
                // CodeBase is a file URI. LocalPath turns it into a plain path, and its directory
                // is where the editor and CrashDumpUpload.exe are looked for.
                str = System.IO.Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath);
                String sFilename = str + "/" + JalreViaNGExeName + ".exe";

                String CrashDumpUploadPath = str + "/CrashDumpUpload.exe";

                // Every argument after the launcher's own path is passed on, quoted if it contains
                // a space, each followed by a space, so switches such as -nosplash reach the editor too.
                string[] args1 = Environment.GetCommandLineArgs();
                // Example: the arguments -l, de-DE and one argument my file.prj become -l de-DE
                // "my file.prj" with a trailing space.
                string sArgs = "";
                for (int i = 1; i < args1.Length; i++)
                {
                    sArgs += (args1[i].Contains(" ") ? "\"" + args1[i] + "\"" : args1[i]) + " ";
                }
                if (_OnlySplash == false)
                {
                    bool bNotClose = true;
                    // Reads the 32-bit registry view of the framework setup key. A missing key or
                    // a missing Release value lets the launch go on; only a Release below
                    // Net48VersionValue blocks it.
                    using (RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
                    using (RegistryKey ndpKey = baseKey.OpenSubKey(NetVersionKey))
                    {
                        if (ndpKey != null)
                        {
                            var releaseValue = ndpKey.GetValue("Release");
                            if (releaseValue != null && (int)releaseValue < Net48VersionValue)
                            {
                                MessageBox.Show((string)FindResource("JalreVia.NeedRestartComputer"));
                                Current.Shutdown();
                                bNotClose = false;
                            }
                        }
                    }

                    // bNotClose is false only when the framework check failed, because Shutdown
                    // alone would not stop this method.
                    if (bNotClose == true)
                        Process.Start(sFilename, sArgs);
                    // In -init mode the launcher waits for the editor and then shuts down. The
                    // first loop stops when oldCount reaches 10, so it waits up to 11 seconds for
                    // the editor to appear. The second loop waits one second plus up to 121 more
                    // for the editor to exit.
                    if (_initMode == true)
                    {
                        count = 0;
			int oldCount;
                        while (true)
                        {
                            if (0 != GetProcessCount(JalreViaNGExeName, false, false))     //affinity.exe
                                break;
                            System.Threading.Thread.Sleep(1000);
			    oldCount = count;
			    count = oldCount + 1;
                            if (oldCount >= 10)         //wait 10 secs.
                                break;
                        }
                        count = 0;
                        System.Threading.Thread.Sleep(1000);
                        while (true)
                        {
                            if (0 == GetProcessCount(JalreViaNGExeName, false, false))     //affinity.exe
                                break;
                            System.Threading.Thread.Sleep(1000);
			    oldCount = count;
			    count = oldCount + 1;
                            if (oldCount >= 120)         //wait 120 secs.
                                break;
                        }
                        Current.Shutdown();
                    }
                }
                // Kickoff some background worker processes that we don't expect to show UI
                // Note that we don't wait for them to do anything
                if (this._initMode == false || this._OnlySplash == true)
                {
                    if (GetWERoutofRegistry() || OSVersionUtil.IsBetaBuild(JalreViaRegPath))
                    {
                        if (System.IO.File.Exists(CrashDumpUploadPath))
                        {
                            if (0 == GetProcessCount("CrashDumpUpload", false, false))
                            {
                                ProcessStartInfo startInfo = new ProcessStartInfo(CrashDumpUploadPath);
                                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                                Process.Start(startInfo);
                            }
                        }
                    }
                    // Every running PixieTool process is killed; KillProcessRunning skips any
                    // process that cannot be killed.
                    if (0 < GetProcessCount("PixieTool", false, false))
                    {
                        KillProcessRunning("PixieTool");
                    }
                }
            }
        }

        private bool IsOSVersionCheckPassed()
        {
            return true;
        }

        /// <summary>
        /// Reads CurrentVersion as a string. A missing value falls back to 0, which gives "0" and
        /// false.
        /// </summary>
        private bool IsWin10TP()
        {
            var currentVersion = Microsoft.Win32.Registry.GetValue(OSVersionKey,
                                                                  "CurrentVersion", 0);
            return "6.4".Equals(currentVersion.ToString());
        }

        /// <summary>
        /// Returns how many processes carry the name. With bSetFocus and at least one match, the
        /// first match's main window is restored, after a minimize under IsWin10TP. If
        /// bRestartIfProcesshangs is also set and that first match is not responding, every process
        /// of the name is killed and 0 is returned. Other matches are counted but not touched.
        /// </summary>
        private int GetProcessCount(string ProcessName, bool bSetFocus, bool bRestartIfProcesshangs)
        {
            Process[] objs = Process.GetProcessesByName(ProcessName);
            if (bSetFocus == true && objs.Length > 0)
            {
                IntPtr mainHandle = objs[0].MainWindowHandle;
                if (IsWin10TP() == true)
                {
                    //there is some bug for win10, we need to show window twice.the first time is split screen, and restores it by the second time.
                    ShowWindow(mainHandle, 6);// WM_MINIMIZE 
                }
                ShowWindow(mainHandle, 1);// WM_RESTORE 
                if (bRestartIfProcesshangs == true && false == objs[0].Responding)// not respond
                {
                    //restart the application.
                    KillProcessRunning(ProcessName);
                    return 0;
                }
            }
            return objs.Length;
        }

        /// <summary>
        /// Only the first process of that name is checked. An empty owner counts as the same user;
        /// otherwise the WMI user name, without domain, is compared case-sensitively with
        /// Environment.UserName.
        /// </summary>
        private bool IsProcessOwnerDifferFromCurrent(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);
            if (0 == processes.Length)
                return false;
            string owner = GetProcessOwner(processes[0].Id);
            if (String.IsNullOrEmpty(owner)) // may be protected or system
                return false;
            return !owner.Equals(Environment.UserName);
        }

        private string GetProcessOwner(int processId)
        {
            string strRes = string.Empty;

            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select * From Win32_Process Where ProcessID = " + processId);
                foreach (ManagementObject mo in searcher.Get())
                {
                    String[] s = { string.Empty, string.Empty };
                    // GetOwner fills the argument array with the user name and the domain and
                    // returns 0 on success. Only the user name of the first successful object is
                    // kept.
                    if (Convert.ToInt32(mo.InvokeMethod("GetOwner", s)) == 0)
                    {
                        strRes = s[0];
                        break;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure is logged and leaves the empty result, which the caller treats as an
                // unknown owner.
                uint dwTraceLevel = 0;
                uint dwTraceMode = 0;
                ResDebug.wPrintf(dwTraceLevel, dwTraceMode, "Exception: " + ex + " occurred in App::GetProcessOwner");
            }

            return strRes;
        }

        /// <summary>
        /// Kills every process of that name without waiting for it to exit; the result is always
        /// true.
        /// </summary>
        bool KillProcessRunning(string MyProcessName)
        {
            Process[] all = Process.GetProcessesByName(MyProcessName);
            foreach (var pro in all)
            {
                // Kill throws for a process that has already exited or cannot be opened; such a
                // process is skipped.
                try
                {
                    pro.Kill();
                }
                catch (System.ComponentModel.Win32Exception) { }
                catch (InvalidOperationException) { }
            }
            return true;
        }

        /// <summary>
        /// This function just checks boolean parameters.
        /// </summary>
        private void ParseCommandline()
        {
            // Flags are only ever set, never cleared, so parsing more than once yields the same
            // flags.
            string[] args = Environment.GetCommandLineArgs();

            bool bLanguageSet = false;

            for (int i = 1; i < args.Length; i++)
            {
                // -l takes the next argument as a culture name. An unknown name throws, is ignored
                // and leaves bLanguageSet false, so the registry language is used instead. A -l
                // with nothing after it reaches the switch and is ignored.
                if (args[i] == "-l" && args.Length > (i + 1))  //check if a language follows.
                {
                    i = i + 1;
                    string language = args[i];

                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(language);
                        bLanguageSet = true;
                    }
                    catch { }
                }
                else
                {
                    switch (args[i])
                    {
                        case "-nosplash":
                            this._showSpash = false;
                            break;
                        // -init also hides the splash.
                        case "-init":
                            _showSpash = false;
                            _initMode = true;
                            break;
                        case "-onlysplash":
                            _OnlySplash = true;
                            break;
                        case "-restart":
                            _StartMe = true;
                            break;
                        default:
                            break;
                    }
                }
            }
            // if no -l in the command line, we'll get the language out of the registry

            if (bLanguageSet == false) GetLanguageoutofRegistry();
        }

        bool GetWERoutofRegistry()
        {
            var value = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\" + JalreViaRegPath, "WER", 0);
            // This is true only when the WER value under HKLM\SOFTWARE\ plus JalreViaRegPath is a
            // DWORD of 1. A missing key gives null and a missing value gives 0.
            if (value != null && (value is int) && 1 == (int)value) // should always exist
            {
                return true;
            }

            return false;
        }

        void GetLanguageoutofRegistry()
        {
            // A missing value yields the string default and a missing key yields null. Only a
            // DWORD (int) value is used, as a numeric culture identifier; anything else leaves the
            // culture unchanged.
            var value = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\" + JalreViaRegPath + @"\Install", "Language ID", " ");
            if (value != null && (value is int) )
            {
                int langID = (int)value; // should always exist
                Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(langID);
            }
        }


    }
}
