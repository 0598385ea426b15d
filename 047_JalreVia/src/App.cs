/*
 * Runs a chain of start-up gates in the App constructor and, when they pass, launches the RenroTia
 * executable from the same folder with the caller's arguments, optionally behind a splash window.
 * _CanStart carries the outcome from gate to gate: more than one RalveTia process, a running
 * RenroTia (unless -onlysplash or -restart is given), an existing named mutex, a bitPerPel value
 * other than 32, or a Vista build below 6002 each clear it and shut the application down.
 * ParseCommandline sets the mode fields and the UI culture, falling back to the registry language
 * when no usable -l value is given. In -init mode the launcher waits for the child to appear and
 * exit, then shuts down; otherwise it may start the crash-dump uploader and ends any PixieTool
 * processes.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using System.IO;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Microsoft.Win32;
using Braveren.AppFramework;
using System.Management;

namespace JalreVia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Win32 error code that CreateMutex leaves behind when a mutex of that name already
        /// exists; compared against GetLastWin32Error below.
        /// </summary>
        public const int ERROR_ALREADY_EXISTS = 183;
        /// <summary>
        /// Key path under HKEY_LOCAL_MACHINE\SOFTWARE read for the WER flag and the language ID,
        /// and also passed to OSVersionUtil.IsBetaBuild.
        /// </summary>
        public static String JalreViaRegPath = "Braveren\\Studio 18";
        public static String JalreViaAppName = "RalveTia";
        /// <summary>
        /// Process name of this launcher; more than one running process with it stops start-up.
        /// </summary>
        public static string JalreViaExeName = "RalveTia";
        /// <summary>
        /// Process name, without .exe, of the program that is launched, waited for and brought to
        /// the front.
        /// </summary>
        public static string JalreViaNGExeName = "RenroTia";
        /// <summary>
        /// Cleared by -nosplash and -init; decides whether SplashWindow is shown.
        /// </summary>
        private bool _showSpash = true;
        /// <summary>
        /// Gate flag: once false, every later start-up block in the constructor is skipped.
        /// </summary>
        private bool _CanStart = true;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int nIndex);
        [DllImport("User32.dll")]
        private static extern IntPtr GetDC(HandleRef hWnd);
        [DllImport("User32.dll")]
        private static extern int ReleaseDC(HandleRef hWnd, HandleRef hDC);
        [DllImport("GDI32.dll")]
        private static extern int GetDeviceCaps(HandleRef hDC, int nIndex);
        [DllImport("User32.dll")]
        private static extern int SetForegroundWindow(IntPtr hWnd);
        [DllImport("User32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// SetLastError = true is what lets Marshal.GetLastWin32Error report the error from this
        /// call.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateMutex(
            IntPtr lpMutexAttributes,
            bool bInitialOwner,
            string lpName);
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(
            IntPtr hMutex);

        public App()
        {
            // The UI culture chosen by parsing is already in place when InitializeComponent runs.
            ParseCommandline();
            InitializeComponent();
            // The count includes this process itself, so a result above 1 means another RalveTia
            // is already running.
            if (GetProcessCount(JalreViaExeName, false, false) > 1)
            {
                _CanStart = false;
                // Shutdown does not leave the constructor; the flag set here is what skips the
                // remaining blocks.
                this.Shutdown();
            }
            if (_CanStart == true)
            {
                // Parsing again only sets the same fields and culture once more, since every
                // switch case sets a field to a fixed value.
                ParseCommandline();
                // With both flags set, GetProcessCount shows the running RenroTia window, and a
                // hung one is killed and counted as 0, so start-up then continues as if none were
                // running.
                if ((!_OnlySplash) && (!_StartMe) && (GetProcessCount(JalreViaNGExeName, true, true) > 0))
                {
                    // The error message is shown only when the running instance belongs to another
                    // user name; in either case the launcher exits.
                    if (IsProcessOwnerDifferFromCurrent(JalreViaNGExeName))
                        MessageBox.Show((String)Application.Current.FindResource("JalreVia.Message15"), (String)Application.Current.FindResource("JalreVia.Message4"), MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Shutdown();
                    _CanStart = false;
                }
            }

            if (_CanStart == true)
            {
                IntPtr mutexHandle1 = new IntPtr(0);
                IntPtr mutexHandle = new IntPtr(0);
                // Only the already-exists result is acted on; on success the new handle is closed
                // again straight away in the else branch.
                mutexHandle = CreateMutex(mutexHandle1, true, "GlobalStudioInstance");
                int latestError = Marshal.GetLastWin32Error();
                if (latestError == ERROR_ALREADY_EXISTS)
                {
                    MessageBox.Show((String)Application.Current.FindResource("JalreVia.Message3"), (String)Application.Current.FindResource("JalreVia.Message4"), MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Shutdown();
                    _CanStart = false;
                }
                else
                {
                    CloseHandle(mutexHandle);
                }
            }

            if ((_CanStart == true) && (!_OnlySplash))
            {
                // The display and Windows version checks are skipped in -init mode.
                if (_initMode == false)
                {
                    int Width = GetSystemMetrics(0);
                    HandleRef hWnd = new HandleRef(null, IntPtr.Zero);
                    HandleRef hDC = new HandleRef(null, GetDC(hWnd));
                    // bitPerPel gates start-up; of the later reads only the last two values stored
                    // in xres and yres are used by the size check.
                    int bitPerPel = GetDeviceCaps(hDC, 12);
                    int xres = GetDeviceCaps(hDC, 118);
                    int yres = GetDeviceCaps(hDC, 117);
                    xres = GetDeviceCaps(hDC, 8);
                    yres = GetDeviceCaps(hDC, 10);
                    ReleaseDC(hWnd, hDC);

                    if (bitPerPel != 32)
                    {
                        MessageBox.Show((String)Application.Current.FindResource("JalreVia.Message5"), (String)Application.Current.FindResource("JalreVia.Message6"), MessageBoxButton.OK, MessageBoxImage.Error);
                        _CanStart = false;
                    }

                    // A small size only warns, with the measured size in the caption, for example
                    // "... = 1280 x 480"; _CanStart stays unchanged.
                    if ((xres < 1024) || (yres < 600))
                    {
                        String res = (String)Application.Current.FindResource("JalreVia.Message13") + " = " + xres + " x " + yres; ;
                        MessageBox.Show((String)Application.Current.FindResource("JalreVia.Message11"), res, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    Version oVersion = Environment.OSVersion.Version;
                    // Only Windows 6.0 with a build number under 6002 is refused; other versions
                    // pass this step.
                    if ((oVersion.Major == 6) && (oVersion.Minor == 0))
                    {
                        // Vista

                        if (oVersion.Build < 6002)
                        {
                            MessageBox.Show((String)Application.Current.FindResource("JalreVia.Message16"), (String)Application.Current.FindResource("JalreVia.Message17"), MessageBoxButton.OK, MessageBoxImage.Error);
                            _CanStart = false;
                        }
                    }
                }

                if (_CanStart == false)
                {
                    this.Shutdown();
                }

                if (_CanStart == true)
                {
                    // IsOSVersionCheckPassed returns true unconditionally, so _CanStart stays true
                    // here.
                    _CanStart = IsOSVersionCheckPassed();
                }
            }

            if (_CanStart == true)
            {
                int i = 0;
                if (_showSpash)
                {
                    SplashWindow splash = new SplashWindow();
                    splash.Show();
                }

                // With -restart the launcher waits 1 s, then polls once a second for RenroTia to
                // exit; the loop makes at most 121 checks, about two minutes in all, and the
                // launch continues either way.
                if (_StartMe)
                {
                    i = 0;
                    Thread.Sleep(1000);
                    do
                    {
                        if (GetProcessCount(JalreViaNGExeName, false, false) == 0)
                        {
                            break;
                        }
                        Thread.Sleep(1000);
                    } while (i++ < 120);
                }

                // The folder comes from the assembly's CodeBase, which is a file URI rather than a
                // plain path.
                string assemblyFolderPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase);
                string JalreViaPath = assemblyFolderPath + "/" + JalreViaNGExeName + ".exe";
                // pathPrefix supplies only a length: that many leading characters are cut from the
                // folder text to form crashDumpAppPath, while JalreViaPath keeps the folder as
                // returned.
                string pathPrefix = "file:\\";
                string crashDumpAppPath = assemblyFolderPath.Substring(pathPrefix.Length) + "/CrashDumpUpload.exe";

                string[] args = Environment.GetCommandLineArgs();
                string arguments = "";
                // Arguments from index 1 on are passed through, quoted if they contain a space,
                // each followed by one space. For example, "-l de-DE" becomes "-l de-DE ".
                for (int ii = 1; ii < args.Length; ii++)
                {
                    arguments += (args[ii].Contains(" ") ? "\"" + args[ii] + "\"" : args[ii]) + " ";
                }


                if (_OnlySplash == false)
                {
                    // The child is started without waiting; only -init mode below tracks its
                    // lifetime.
                    Process.Start(JalreViaPath, arguments);

                    if (_initMode == true)
                    {
                        // In -init mode the launcher first makes up to 11 checks, one second
                        // apart, for RenroTia to appear, then waits up to about two minutes for it
                        // to exit, and then shuts itself down.
                        i = 0;
                        do
                        {
                            if (GetProcessCount(JalreViaNGExeName, false, false) > 0)
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                        } while (i++ < 10);

                        i = 0;
                        Thread.Sleep(1000);
                        do
                        {
                            if (GetProcessCount(JalreViaNGExeName, false, false) == 0)
                            {
                                break;
                            }
                            Thread.Sleep(1000);
                        } while (i++ < 120);

                        Application.Current.Shutdown();
                    }
                }

                // Runs in normal mode and with -onlysplash; in plain -init mode Shutdown has
                // already been requested above.
                if ((_initMode == false) || (_OnlySplash == true))
                {
                    // The uploader is started when the WER value is 1 or the beta-build check
                    // reports true.
                    bool bDeployWER = GetWERoutofRegistry();
                    if (bDeployWER || OSVersionUtil.IsBetaBuild(JalreViaRegPath))
                    {
                        // It starts hidden, and only if the file exists and no CrashDumpUpload
                        // process is already running.
                        if (File.Exists(crashDumpAppPath) && (GetProcessCount("CrashDumpUpload", false, false) == 0))
                        {
                            ProcessStartInfo si = new ProcessStartInfo(crashDumpAppPath);
                            si.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                            Process.Start(si);
                        }
                    }
                    if (GetProcessCount("PixieTool", false, false) > 0)
                        KillProcessRunning("PixieTool");
                }
            }
        }

        private bool IsOSVersionCheckPassed()
        {
            return true;
        }

        /// <summary>
        /// Returns the number of processes with the name. When bSetFocus is set and one exists, the
        /// first one's main window is shown; if bRestartIfProcesshangs is also set and that process
        /// is not responding, every process of that name is killed and 0 is returned, whatever the
        /// list length was.
        /// </summary>
        private int GetProcessCount(string ProcessName, bool bSetFocus, bool bRestartIfProcesshangs)
        {
            Process[] aProcessList;
            aProcessList = Process.GetProcessesByName(ProcessName);
            if (bSetFocus)
            {
                if (aProcessList.Length > 0)
                {
                    IntPtr pMain = aProcessList[0].MainWindowHandle;
                    ShowWindow(pMain, 0x01);    // SW_SHOWNORMAL
                    if ((bRestartIfProcesshangs == true) && (aProcessList[0].Responding == false))
                    {
                        KillProcessRunning(ProcessName);
                        return 0;
                    }
                }
            }
            return aProcessList.Length;
        }

        /// <summary>
        /// False when no such process exists or its owner cannot be read, so only a known,
        /// different user name counts; the domain part is not compared.
        /// </summary>
        private bool IsProcessOwnerDifferFromCurrent(string processName)
        {
            Process[] aProcessList = Process.GetProcessesByName(processName);
            if (aProcessList.Length == 0)
                return false;
            String processOwner = GetProcessOwner(aProcessList[0].Id);
            if (String.IsNullOrEmpty(processOwner))
                return false;
            return (processOwner.Equals(Environment.UserName) == false);
        }

        /// <summary>
        /// Queries WMI Win32_Process for the id and calls GetOwner, which fills the user name into
        /// argList[0] and the domain into argList[1]; a return value of 0 marks success. Any
        /// exception is logged and String.Empty is returned, which the caller treats as unknown.
        /// </summary>
        private String GetProcessOwner(int processId)
        {
            String owner = String.Empty;
            try
            {
                var query = "Select * From Win32_Process Where ProcessID = " + processId;
                var searcher = new ManagementObjectSearcher(query);
                var processList = searcher.Get();

                foreach (ManagementObject obj in processList)
                {
                    string[] argList = new string[] { string.Empty, string.Empty };

                    int returnVal = Convert.ToInt32(obj.InvokeMethod("GetOwner", argList));
                    if (returnVal == 0)
                    {
                        owner = argList[0];
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ResDebug.wPrintf(0u, 0u, "Exception: " + ex + " occurred in App::GetProcessOwner");
            }
            return owner;
        }

        /// <summary>
        /// The result is always true. A process that has already exited or cannot be opened is
        /// skipped.
        /// </summary>
        private bool KillProcessRunning(string MyProcessName)
        {
            Process[] aProcessList;
            aProcessList = Process.GetProcessesByName(MyProcessName);
            foreach (Process proc in aProcessList)
            {
                try
                {
                    proc.Kill();
                }
                catch (System.ComponentModel.Win32Exception) { }
                catch (InvalidOperationException) { }
            }
            return true;
        }

        /// <summary>
        /// Set by -init, -onlysplash and -restart respectively; never reset to false.
        /// </summary>
        bool _initMode = false;
        bool _OnlySplash = false;
        bool _StartMe = false;

        /// <summary>
        /// Extract values from the application arguments.
        /// </summary>
        void ParseCommandline()
        {
            String[] commandLineArgs = Environment.GetCommandLineArgs();
            bool bCommandLinelanguage = false;
            for (int i = 1; i < commandLineArgs.Length; i++)
            {
                // -l consumes the next argument as a culture name even if it is a flag: "-l -init"
                // tries culture "-init", which fails and is swallowed, so -init is not applied. A
                // trailing -l with no value falls into the switch and is ignored.
                if (commandLineArgs[i].Equals("-l", StringComparison.Ordinal) && (commandLineArgs.Length > i + 1))
                {
                    i++;
                    try
                    {
                        String strLanguageId = commandLineArgs[i];
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(strLanguageId);
                        // Only a culture name that constructs without error counts; otherwise the
                        // registry language is used.
                        bCommandLinelanguage = true;
                    }
                    catch { }
                }
                else
                {
                    // Matching is exact and case-sensitive; unknown arguments are ignored here but
                    // still passed on to RenroTia.
                    switch (commandLineArgs[i])
                    {
                        case "-nosplash":
                            _showSpash = false;
                            break;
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
                    }
                }
            }
            if (bCommandLinelanguage == false)
            { 
                GetLanguageoutofRegistry();
            }
        }

        bool GetWERoutofRegistry()
        {
            //  Check WER entry as DWORD => "1" forces product to use WER
            String topLevel = "HKEY_LOCAL_MACHINE\\SOFTWARE\\" + App.JalreViaRegPath;

            // GetValue returns null when the key is missing and the default 0 when only the value
            // is missing; both give false.
            Object oVal = Microsoft.Win32.Registry.GetValue(topLevel, "WER", 0);
            if (oVal != null && (oVal is Int32) && (1 == (Int32)oVal))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Read the installed language ID from the registry and use it as the UI culture.
        /// </summary>
        void GetLanguageoutofRegistry()
        {
            String installPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\" + JalreViaRegPath + "\\Install";

            // A missing value returns the string default, and any value that is not a DWORD is
            // ignored, leaving the culture unchanged.
            Object oVal = Microsoft.Win32.Registry.GetValue(installPath, "Language ID", " ");
            if (oVal != null && (oVal is Int32))
            {
                int languageId = (Int32) oVal;
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(languageId);
            }

        }
    }
}
