/*
 * Starts the WPF desktop process, gates the session on licensing, and later records usage and
 * shuts down. Main stops if another instance is found, may relaunch through a launcher executable,
 * then runs a fixed sequence: command-line parsing, mutex, purchase init, a background telemetry
 * thread, extender and watcher start-up, and component init. Start then blocks in Run. When Run
 * returns, Main works through registry counters, library reporting, extender shutdown and mutex
 * release. OnStartup can end the session over registration, SKU or beta expiry, can start a daily
 * trial reminder thread, and launches a watcher process. Project paths from the command line go
 * through static properties that also tell EditorHelper which editor to open.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;
using System.Threading;
using System.Windows.Input;
using ICommand = System.Windows.Input.ICommand;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.Windows.Threading;
using System.Globalization;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetWatcherService;
using UEIPCS;
using Braveren.TaltaNia.AssetDb;
using System.Security.Permissions;


using Braveren.RenroTia.ElromexTools;
namespace RenroTia
{
    [SecurityPermission(SecurityAction.Demand, ControlAppDomain = true)]
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Backing field for the movie project path; it stays empty unless ParseCommandline assigns
        /// the property, and the property setter also updates EditorHelper.
        /// </summary>
        private static string _MovieProjectofCommandline = "";

        /// <summary>
        /// Backing fields for the disc project path and the bundle path, assigned only through
        /// their properties so that EditorHelper changes with them.
        /// </summary>
        private static string _DiscProjectofCommandline = "";
        private static string _ProjectBundleofCommandline = "";
        /// <summary>
        /// One event instance that InitExtenders publishes and Start executes after the desktop has
        /// started.
        /// </summary>
        private PublishEvent_StudioLoaded _PEStudioLoaded = new PublishEvent_StudioLoaded();
        /// <summary>
        /// Library file names that IgnoreMediaFile skips when media is reported; both sides are
        /// lower-cased before comparing, so "whitebg_wide.png" matches too.
        /// </summary>
        private List<string> _ueipIngoreMedias = new List<string>()
        {
            "The-Sky-is-the-Limit.mpg",
            "WhiteBG_wide.png",
            "BMX_YA-HA!.wma"
        };

        /// <summary>
        /// All three project properties write the same EditorHelper fields, so whichever setter
        /// runs last decides the path and the editor that opens it.
        /// </summary>
        private static string MovieProjectofCommandline
        {
            get { return App._MovieProjectofCommandline; }
            set 
            { 
                // The setter stores the path and picks the movie editor opener; ParseCommandline
                // uses it for template, extended project and stop-motion files.
                _MovieProjectofCommandline = value;
                EditorHelper.OpeningProjectPath = value;
                EditorHelper.FireOpeningProjectEditor = new EditorHelper.OpeningProjectEditorDelegate(EditorHelper.FireMovieEditor);
            }
        }

        private static string DiscProjectofCommandline
        {
            get { return _DiscProjectofCommandline; }
            set 
            { 
                // Disc project paths choose the DVD editor opener.
                _DiscProjectofCommandline = value;
                EditorHelper.OpeningProjectPath = value;
                EditorHelper.FireOpeningProjectEditor = new EditorHelper.OpeningProjectEditorDelegate(EditorHelper.FireDVDEditor);
            }
        }

        private static string ProjectBundleofCommandline
        {
            get { return _ProjectBundleofCommandline; }
            set
            {
                // Bundle paths choose the open-in-library handler instead of an editor.
                _ProjectBundleofCommandline = value;
                EditorHelper.OpeningProjectPath = value;
                EditorHelper.FireOpeningProjectEditor = new EditorHelper.OpeningProjectEditorDelegate(EditorHelper.OpenAssetInLibrary);
            }
        }

        /// <summary>
        /// Win32 error code that GetLastWin32Error reports when CreateMutex opens a named mutex
        /// that already exists; SetRalveTiaMutex compares against it.
        /// </summary>
        public const int ERROR_ALREADY_EXISTS = 183;
        /// <summary>
        /// Full registry key for the start and stop counters; Registry.GetValue and SetValue accept
        /// hive-prefixed names like this one.
        /// </summary>
        private static string MTBFREGKEY = "HKEY_CURRENT_USER\\Software\\" + JalreVia.JalreViaRegPath + "\\MTBF";
        private ExtenderManager _ExtenderManager;

        // a. init mode for S, b. only start required services for R (should be done by manager not here) 
        private bool _initMode;
        /// <summary>
        /// Set by the "-wait" switch; it makes InitExtenders block until every asset watcher has
        /// reported a status change.
        /// </summary>
        private bool _waitForWatchers;
        /// <summary>
        /// Count of watcher status changes still awaited; InitExtenders sets it and
        /// OnWatcherActivity lowers it on a watcher thread.
        /// </summary>
        private int _watchersToWaitFor;
        /// <summary>
        /// Auto-reset event that OnWatcherActivity sets after each decrement, waking the wait loop
        /// in InitExtenders so it checks the count again.
        /// </summary>
        private AutoResetEvent _watcherInitEvent = new AutoResetEvent(false);
        
        /// <summary>
        /// Native crash helper entry points: ParseCommandline initializes it, InitAppSettings can
        /// disable it from settings, and the unhandled-exception handler reports through it.
        /// </summary>
        [DllImport("CrashHelper.dll", EntryPoint = "InitCrashHelper")]
        public static extern void InitCrashHelper();

        [DllImport("CrashHelper.dll", EntryPoint = "DisableCrashHelper")]
        public static extern void DisableCrashHelper();

        [DllImport("CrashHelper.dll", EntryPoint = "ManualReportException")]
        public static extern void ManualReportException(IntPtr ExceptioonPointers, string CallStack, bool AutoExit);

        [DllImport("User32.dll")]
        private static extern int SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll")]
        private static extern int ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// SetLastError is true so that Marshal.GetLastWin32Error returns the error from this call.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateMutex(
        IntPtr lpMutexAttributes, bool bInitialOwner, string lpName);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hMutex);

        /// <summary>
        /// Handle of the named instance mutex; zero until SetRalveTiaMutex runs, closed by
        /// ReleaseRalveTiaMutex at the end of Main.
        /// </summary>
        private static IntPtr ipHMutex = new IntPtr(0);

        /// <summary>
        /// Timing message created first thing in Main and disposed at the end of OnStartup, so it
        /// spans all of start-up.
        /// </summary>
        private static GBMess _messAppStart;
        /// <summary>
        /// Static because the static RemindTrial and TrialReminder read it from a background
        /// thread; OnStartup assigns it.
        /// </summary>
        private static IPixieHandler _pixie = null;
        /// <summary>
        /// Set only by GetBuild when version.ini holds a build line.
        /// </summary>
        private static Version _BuildVersion;
        private static string _BuildName;
        private ISystem _system;

        /// <summary>
        /// Turned on in Init when the start-up debug level is active; until then LogStartUpMethod
        /// writes nothing.
        /// </summary>
        private bool _logStartupMessage = false;

        /// <summary>
        /// Named semaphore created in LuanchWatchApp and held in this field while the app runs.
        /// </summary>
        private System.Threading.Semaphore _shundownSemaphore;


        /// <summary>
        /// Handler for unhandled AppDomain exceptions; objects that are not Exception instances are
        /// ignored, the others go to the native crash helper with a flattened stack text.
        /// </summary>
        private static void AppDomainUnhandledException(
            object sender, UnhandledExceptionEventArgs e)
        {
            Exception exObj = e.ExceptionObject as Exception;

            if (exObj != null)
            {
                // Starts with the outer exception's trace; each inner exception's trace follows
                // after a dashed separator line.
                string callStack = exObj.StackTrace;

                for (Exception ex = exObj.InnerException; null != ex; ex = ex.InnerException)
                {
                    callStack +=  "\n------------------------\n";
                    callStack += ex.StackTrace;
                }

                // Removes three whitespace characters, one word and one more whitespace: "   at
                // App.Main()" becomes "App.Main()", dropping the indent and the leading word of
                // each frame.
                Regex regex = new Regex(@"\s{3}\w+\s");

                callStack = regex.Replace(callStack, "");
 
                // Line endings are cut down to a bare newline before the text reaches the native
                // helper.
                regex = new Regex("\r\n");

                callStack = regex.Replace(callStack, "\n");

                // AutoExit is true only without a debugger, so a debug session keeps running after
                // the report.
                ManualReportException(Marshal.GetExceptionPointers(), callStack, Debugger.IsAttached ? false : true);
            }
        }

        [STAThread]
        public static void Main()
        {
            // The timing message starts before anything else, so it also measures the instance
            // checks and the relaunch path.
            _messAppStart = new GBMess(DebugUser.Perf.Misc.AppStart, "Application Start", TAUManager.TauMessResult, "AppStart");

            var app = new App();
            // With bSetFocus true and exactly two processes, the other instance's window is shown;
            // any count above one ends this instance at once.
            if (app.GetProcessCount(JalreVia.JalreViaNGExeName, true) > 1)
            {
                return;
            }

            // The launcher check is skipped under a debugger so the app can be started directly.
            if (!Debugger.IsAttached)
            {
                string[] args = Environment.GetCommandLineArgs();
                string strCmdLine = "";
                int i = 1;

                // Rebuilds the arguments, each quoted and followed by a space: [exe, "a b", "-l"]
                // gives "\"a b\" \"-l\" ".
                for (i = 1; i < args.Length; i++)
                    strCmdLine += "\"" + args[i] + "\" ";

                bool bDevelop = false;
                for (i = 1; i < args.Length; i++)
                {
                    string arg = args[i];
                    // Only the exact spellings "-developer" and "-Developer" skip the launcher
                    // check.
                    if (arg == "-developer" || arg == "-Developer")
                        bDevelop = true;
                }

                if (bDevelop == false)
                {
                    // When the launcher process is not running, it is started with the same
                    // arguments plus "-restart" from this assembly's folder, and this instance
                    // exits.
                    if (app.GetProcessCount(JalreVia.JalreViaExeName, false) == 0)
                    {
                        string strSelf = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;
                        string strDir = System.IO.Path.GetDirectoryName(strSelf);
                        
                        string strFile = strDir + "/" + JalreVia.JalreViaExeName + ".exe";
                        string strCmd = strCmdLine + " -restart ";

                        Process.Start(strFile, strCmd);
                        // Application.Current is already set here because the App constructor ran
                        // above.
                        Application.Current.Shutdown();
                        return;
                    }
                }
            }

            // since the Application class is creating the Dispatcher 
            // we do it here in case we need the autowaits to init
            AutoWaitCursor.InitFromUIThread(300);

            // parse cmdline and init app services
            if (!app.Init())
                return;

            // The mutex is created only after Init succeeded; an early return from Init leaves it
            // unset.
            app.SetRalveTiaMutex();
            app.LogStartUpMethod("InitializeIPP start");
            PurchaseItem.InitializeIPP();
            app.LogStartUpMethod("InitializeIPP end");

            // InitUEIP returns at once; its thread runs alongside InitExtenders and
            // InitializeComponent.
            app.InitUEIP();
            app.InitExtenders();

            app.LogStartUpMethod("InitializeComponent start");
            // Loads the XAML-defined application parts after the extenders and services are in
            // place.
            app.InitializeComponent();
            app.LogStartUpMethod("InitializeComponent end");

            app.CountAppStarts();

            // Start blocks in Run until the dispatcher ends; in init mode it returns without
            // running the UI.
            app.Start();
            CommandDump.WriteCommand("Application close triggered");

            // first MTBF then tracking
            app.CountAppStopRequests();

            // Library reporting needs the asset database and media services, so it runs before
            // ShutdownExtenders.
            app.ReportInLibraryToUEIP();
            
            app.CountAppStops();
            app.ShutdownExtenders();
            app.CountAppShutdowns();

            app.LogStartUpMethod("UninitializeIPP start");
            PurchaseItem.UninitializeIPP();
            app.LogStartUpMethod("UninitializeIPP end");

            // The mutex is closed after all shutdown counters are written, so it covers the whole
            // run.
            app.ReleaseRalveTiaMutex();
            // Deleting the settings file is the last step, after every service that might write
            // settings has shut down.
            ResetPinnacleDeleteSettingsXML();
            CommandDump.WriteCommand("Leaving Main() normally");
        }

        public App()
        {
            // The build label comes from version.ini beside the executable, not from assembly
            // metadata.
            _BuildName = GetBuild();

            Assembly asm = Assembly.GetExecutingAssembly();
            string asmName = System.IO.Path.GetFileNameWithoutExtension(asm.ManifestModule.ScopeName);

            ResourceDictionary mainRD = new ResourceDictionary();
            mainRD.Source = new Uri(string.Format("pack://application:,,,/{0};Component/Resources.xaml", asmName), UriKind.Absolute);
            // Resources.xaml is merged into the application resources before any window or
            // component is created.
            Application.Current.Resources.MergedDictionaries.Add(mainRD);

            // Tells the garbage collector to expect 600 MB of unmanaged memory on a 64-bit OS and
            // 300 MB otherwise, which makes collections start sooner.
            if (OSVersionUtil.Is64BitOS == true)
                GC.AddMemoryPressure(600 * 1024 * 1024);
            else
                GC.AddMemoryPressure(300 * 1024 * 1024);
        }

        // Returns 'false' if initialization fails and we need to shut down
        private bool Init()
        {
            // Startup logging is turned on here, so only messages written after this point can
            // appear.
            if(ResDebug.Is_wPrintf_User_Level_Active(DebugUser.Af.Startup.Method))
            {
                _logStartupMessage = true;
            }
            
            LogStartUpMethod("Init start");

            // Framework 3.5 is checked before 3.0; a missing one shows a localized error and
            // returns false, and Main then exits without creating the mutex.
            if (!DotNetVersion.IsNetfx35Installed())
            {
                string captionString = StringTranslator.GetString("App.Netfx35ErrorCaption");
                string netErrorString = StringTranslator.GetString("App.Netfx35ErrorMessage");

                MessageBox.Show(netErrorString, captionString, MessageBoxButton.OK, MessageBoxImage.Error);

                return false;
            }

            if (!DotNetVersion.IsNetfx30Installed())
            {
                string captionString = StringTranslator.GetString("App.Netfx30ErrorCaption");
                string netErrorString = StringTranslator.GetString("App.Netfx30ErrorMessage");

                MessageBox.Show(netErrorString, captionString, MessageBoxButton.OK, MessageBoxImage.Error);

                return false;
            }

            // Runs only when both framework checks pass; it also sets up crash reporting and the
            // exception handler.
            ParseCommandline();

            LogStartUpMethod("Init end");

            return true;
        }

        private void LogStartUpMethod(string message)
        {
            if(_logStartupMessage)
            {
                ResDebug.wPrintf(DebugUser.Af.Startup.Method, message + "\r\n");
            }
        }
        private string GetBuild()
        {
            // The executable's folder comes from the assembly CodeBase URI turned into a local
            // path.
            string strSelf = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;
            string strDir = Path.GetDirectoryName(strSelf);

            String strPath = strDir + @"\version.ini";

            if (!File.Exists(strPath))
                return "Elromex";

            StreamReader sr = new StreamReader(strPath);
            string strResult = sr.ReadLine();
            strResult = sr.ReadLine();
            if (strResult != null)
            {
                strResult = strResult.Replace("BuildNr=", "");
                _BuildVersion = new Version(strResult);
                return "Elromex " + _BuildVersion.MinorRevision.ToString();
            }

            // With no second line, the bare label is returned and _BuildVersion stays unset.
            return "Elromex";
        }

        // Parse command line
        // wait: wait untill watchers are initialized
        private void ParseCommandline()
        {
            string[] args = Environment.GetCommandLineArgs();

            bool bFilePassedAlready = false;
            bool bLanguageSet = false;
            string nonStandardArgs = "";
            // Init mode comes from the shared CommandLine class, not from a switch handled in this
            // loop.
            _initMode = CommandLine.InitMode;
            for (int i = 1; i < args.Length; i++)
            {
                string arg = args[i];
                switch (arg)
                {
                    // "-l" takes the next argument as a culture name; an unknown culture throws,
                    // which is swallowed, leaving bLanguageSet false so the registry language is
                    // used.
                    case "-l":
                        if (args.Length > (i + 1))
                        {
                            i++;
                            string languageId = args[i];
                            try
                            {
                                Thread.CurrentThread.CurrentUICulture = new CultureInfo(languageId);
                                bLanguageSet = true;
                            }
                            catch
                            { }
                        }
                        break;
                    // "-wait" makes InitExtenders block until all watchers report in.
                    case "-wait":
                        _waitForWatchers = true;
                        break;
                    case "-profile":
                        WpfProfiler.ProfilingEnabled = true;
                        break;
                    // "-sku" consumes its value without using it, so the value is not read as a
                    // file name.
                    case "-sku":
                        if (args.Length > i + 1)
                            i++;
                        break;
                    case "-testRate":
                        RateManager.forceRate = true;
                        break;
                    case "-colortheme":
                        JalreVia.DisplayColorThemeManager = true;
                        break;
                    // Any other argument is treated as part of a file path unless it equals the
                    // executable's folder.
                    default:
                        // Get filename from commandline
                        string strSelf = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;
                        string strDir = Path.GetDirectoryName(strSelf);
                        if (strDir != args[i])
                        {
                            strDir = args[i];
                            // Matching works on a lower-cased copy, while the original argument is
                            // kept for File.Exists and the stored path.
                            strDir = strDir.ToLower();
                            // Arguments of ten characters or fewer skip the extension tests but
                            // are still added to nonStandardArgs.
                            if (strDir.Length > 10)
                            {
                                // Templates and extended project files are compared with EndsWith;
                                // the disc, bundle and stop-motion tests below compare a
                                // fixed-length tail (9, 4 and 5 characters) with the lower-cased
                                // extension.
                                if (strDir.EndsWith(ProjectFileTypes.TemplateExt, System.StringComparison.InvariantCultureIgnoreCase) == true)
                                {
                                    if (System.IO.File.Exists(args[i]) == true)
                                    {
                                        MovieProjectofCommandline = args[i];
                                        bFilePassedAlready = true;
                                    }
                                }
                                else if (strDir.EndsWith(ProjectFileTypes.ProjectFileTypeExtended, System.StringComparison.InvariantCultureIgnoreCase) == true)
                                {
                                    if (System.IO.File.Exists(args[i]) == true)
                                    {
                                        MovieProjectofCommandline = args[i];
                                        bFilePassedAlready = true;
                                    }
                                }
                                else if (strDir.Substring(strDir.Length - 9, 9) == ProjectFileTypes.DVDFileTypeExtended.ToLower())
                                {
                                    if (System.IO.File.Exists(args[i]))
                                    {
                                        DiscProjectofCommandline = args[i];
                                        bFilePassedAlready = true;
                                    }
                                }
                                else if (strDir.Substring(strDir.Length - 4, 4) == ProjectFileTypes.ProjectBundleExt.ToLower())
                                {
                                    // Bundle paths are stored without a File.Exists check, unlike
                                    // the other types.
                                    ProjectBundleofCommandline = args[i];
                                    bFilePassedAlready = true;
                                }
                                else if (strDir.Substring(strDir.Length - 5, 5) == ProjectFileTypes.ProjectStopMotionExt.ToLower())
                                {
                                    if (System.IO.File.Exists(args[i]) == true)
                                    {
                                        MovieProjectofCommandline = args[i];
                                        bFilePassedAlready = true;
                                    }
                                }
                            }
                            // Every argument that reaches here, matched or not, is appended
                            // lower-cased with a single space, so a path the shell split at spaces
                            // is joined again, e.g. "c:\my" and "clip.ext" become "c:\my
                            // clip.ext".
                            if (nonStandardArgs.Length > 0)
                                nonStandardArgs += " ";
                            nonStandardArgs += strDir;
                        }
                        break;
                }
            }

            // When no single argument matched, the joined string gets the same extension tests,
            // except the template test, and must exist as a file.
            if (bFilePassedAlready == false)
            {
                string checkforDropFile = nonStandardArgs.ToLower();
                if (checkforDropFile.Length > 10)
                {
                    if (checkforDropFile.EndsWith(ProjectFileTypes.ProjectFileTypeExtended, System.StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        if (System.IO.File.Exists(nonStandardArgs) == true)
                        {
                            MovieProjectofCommandline = nonStandardArgs;
                        }
                    }
                    else if (checkforDropFile.Substring(checkforDropFile.Length - 9, 9) == ProjectFileTypes.DVDFileTypeExtended.ToLower())
                    {
                        if (System.IO.File.Exists(nonStandardArgs))
                        {
                            DiscProjectofCommandline = nonStandardArgs;
                        }
                    }
                    else if (checkforDropFile.Substring(checkforDropFile.Length - 4, 4) == ProjectFileTypes.ProjectBundleExt.ToLower())
                    {
                        if (System.IO.File.Exists(nonStandardArgs))
                        {
                            ProjectBundleofCommandline = nonStandardArgs;
                        }
                    }
                    else if (checkforDropFile.Substring(checkforDropFile.Length - 5, 5) == ProjectFileTypes.ProjectStopMotionExt.ToLower())
                    {
                        if (System.IO.File.Exists(nonStandardArgs) == true)
                        {
                            MovieProjectofCommandline = nonStandardArgs;
                        }
                    }
                }
            }

            // If no language has been passed to us by the commandline,
            // then we look at the registry to find the installed
            // language for NG Studio, and use that.
            //
            if (bLanguageSet == false)
            {
                GetLanguageoutofRegistry();
            }

            // The crash helper and exception handler are set up only when Init reaches the end; an
            // earlier failure leaves them unset.
            InitCrashHelper();

            // Setup unhandled exception handling and reporting
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Handles exceptions that nothing else catches on any thread in the AppDomain.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(AppDomainUnhandledException);
        }

        private void GetLanguageoutofRegistry()
        {
            string language = "";

            string keyName = @"HKEY_LOCAL_MACHINE\SOFTWARE\" + JalreVia.JalreViaRegPath + @"\Install";
            // GetValue returns null when the key is missing and the " " default when only the
            // value is missing; only a DWORD value reaches the culture code.
            object value = Microsoft.Win32.Registry.GetValue(keyName, "Language ID", " ");
            if (value != null)
            {
                //The default language Text in Studio Main Menu is English, if user chooses other language from Language bar
                //The LanguageText Registry key is too late.
                if (value is Int32)
                {
                    int languageId = (Int32)value;
                    // The integer is used as a Windows locale id for the UI culture.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(languageId);
                }
            }
        }

        // Supply at start something to do start the studio
        public void Start()
        {
            LogStartUpMethod("Start start");
            // Get desktop and start it
            var desktop = PublicInterface.Get<IDesktop>();
            // Without a registered desktop the method returns before Run, so Main goes straight
            // into its shutdown steps.
            if (desktop == null) return;
            using (new GBMess(DebugUser.Perf.Misc.AppStart, "Start Desktop"))
                desktop.Start(_initMode);

            // The event gets "initmode" or "Studio loaded!" depending on the mode.
            _PEStudioLoaded.Execute(_initMode ? "initmode" : "Studio loaded!");

            // In init mode the UI loop never runs; the desktop is only started and the app then
            // shuts down.
            if (!_initMode)
            {
                if (desktop.CurrentEditor != null)
                {
                    // The checks go in the order library, DVD editor, movie editor, so a model
                    // that implements more than one interface is traced by the first match.
                    if (desktop.CurrentEditor is IRichLibraryModel)
                        UEIPAdapter.Trace("Organize", "Open");
                    else if (desktop.CurrentEditor is IDVDEditorModel)
                        UEIPAdapter.Trace("Author", "Open");
                    else if (desktop.CurrentEditor is IMovieEditorModel)
                        UEIPAdapter.Trace("Edit", "Open");
                }

                // run it
                this.Run();
            }

            LogStartUpMethod("Start end");
        }

        private bool SetRalveTiaMutex()
        {
            LogStartUpMethod("SetRalveTiaMutex start");
            IntPtr lpMutexAttributes = new IntPtr(0);
            // Creates the global named mutex with initial ownership; an existing one is opened
            // instead and the last error becomes ERROR_ALREADY_EXISTS, making the result false.
            ipHMutex = CreateMutex(lpMutexAttributes, true, "GlobalStudioInstance");
            int nLastError = Marshal.GetLastWin32Error();
            LogStartUpMethod("SetRalveTiaMutex end");
            return (nLastError != ERROR_ALREADY_EXISTS);
        }

        private bool ReleaseRalveTiaMutex()
        {
            if (ipHMutex == null) return true;
            // Closing the handle releases this process's hold on the named mutex.
            CloseHandle(ipHMutex);
            return true;
        }
        private int GetProcessCount(string ProcessName, bool bSetFocus)
        {
            Process[] allProc = Process.GetProcessesByName(ProcessName);
            // Only the case of exactly two processes, this one and one other, brings a window
            // forward; it shows the process whose Id differs from the current one.
            if (bSetFocus == true && allProc.Length == 2)
            {
                Process original = Process.GetCurrentProcess();
                IntPtr mainHandle;
                if (allProc[0].Id == original.Id)
                {
                    mainHandle = allProc[1].MainWindowHandle;
                }
                else
                {
                    mainHandle = allProc[0].MainWindowHandle;
                }
                // Command 1 is the Win32 SW_SHOWNORMAL value, which restores and shows the window.
                ShowWindow(mainHandle, 1);
            }
            // The count includes this process, so one means no other instance.
            return allProc.Length;
        }

        private bool KillProcessRunning(string MyProcessName)
        {
            // Every process with the given name is killed, the current one included if the name
            // matches; the result is true in every case where Kill does not throw.
            Process[] allProc = Process.GetProcessesByName(MyProcessName);
            foreach (Process myProc in allProc)
            {
                myProc.Kill();
            }
            return true;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The checks need a main window for their message boxes and title; without one the
            // method returns before the base call.
            if (Application.Current.MainWindow == null)
                return;

            _pixie = PublicInterface.Get<IPixieHandler>();

            // Starts as Express, which is rejected below, so the SKU has to come from the handler
            // for the session to continue.
            PixieSKUCode skucode = PixieSKUCode.Express;

            Version v = _pixie.GetBuildNumber();
            IForceRegistration regCheck = PublicInterface.Get<IForceRegistration>();
            // The registration check needs the product name and the major build number before
            // GetUserFromLocal is called.
            regCheck.SetPNameAndPVer("Pinnacle",v.Major.ToString()); 
            // regCheck must have pPName and pPVer info. 
            string retJSON;
            string sn = GetSerialNumber();
            // GetSerialNumber returns an empty string for trial builds, so this flag is true only
            // when the serial matches the fixed trial marker.
            bool isTrial = (sn == "<TRIAL_SERIAL_NUMBER>");
            bool getUserFailed = !regCheck.GetUserFromLocal(out retJSON);
            bool userNotRegister = false;
            if (!getUserFailed && !string.IsNullOrEmpty(retJSON))
            {
                // The JSON is searched by plain substring; the flag becomes true only when the
                // "sn", "first_name" and "last_name" keys all appear.
                int idxSN = retJSON.IndexOf("\"sn\"");
                int idxFirstName = retJSON.IndexOf("\"first_name\"");
                int idxLastName = retJSON.IndexOf("\"last_name\"");

                if (idxSN >= 0 && idxFirstName >= 0 && idxLastName >= 0)
                {
                    userNotRegister = true;
                }
            }

            ResDebug.wPrintf(815u, 2u, string.Format("GetUserFromLocal : {0}\r\n",
                getUserFailed ? "fail" : "success"));
            // The session ends when the serial is the trial marker, the local lookup failed, or
            // any of the three keys is missing, an empty JSON string included.
            if (isTrial || getUserFailed || !userNotRegister)
            {
                BraverenMessageBox.Show(StringTranslator.GetString("UnRegistMessage"), StringTranslator.GetString("MNS.MovieEditor.OnAdvancedPrompt.Title"), MessageBoxButton.OK, StringTranslator.GetString("Desktop.QuitPinnacle.Text"));
                Application.Current.ShutdownStudio();
                return;
            }

            if (_pixie != null)
            {
                // The window title is set from the SKU name before the beta expiry check.
                skucode = _pixie.SKU;
                string skuname = _pixie.SKUName;

                Application.Current.MainWindow.Title = skuname;

                bool isForceRegister = _pixie.IsFeatureEnabled(PixieFeatureenum.ForceRegistration);
                // An expired beta shows a message and shuts down before the SKU check.
                if (_pixie.IsBetaExpired)
                {
                    string SoftwareExpiredString = StringTranslator.GetString("App.SoftwareExpired");
                    string BetaExpiredString = StringTranslator.GetString("App.BetaExpired");
                    BraverenMessageBox.Show(Application.Current.MainWindow, BetaExpiredString, SoftwareExpiredString, MessageBoxButton.OK);
                    Application.Current.ShutdownStudio();
                    return;
                }

            }

            // An Express SKU counts as a broken install and ends the session.
            if (skucode == PixieSKUCode.Express)
            {
                string captionString = StringTranslator.GetString("App.InstallError");
                var messageString = StringTranslator.GetString("App.PixieError");

                BraverenMessageBox.Show(Application.Current.MainWindow, messageString, captionString, MessageBoxButton.OK);
                Application.Current.ShutdownStudio();
                return;
            }

            if (skucode == PixieSKUCode.Trial)
            {
                // The first reminder is shown at once; RemindTrial returns false while the SKU is
                // still Trial, and then a background thread repeats the reminder every day.
                if (!RemindTrial(Dispatcher.CurrentDispatcher))
                {
                    // IsBackground keeps this thread from holding the process open once the UI
                    // exits.
                    Thread thread = new Thread(new ParameterizedThreadStart(TrialReminder))
                    {
                        IsBackground = true
                    };
                    thread.Start(Dispatcher.CurrentDispatcher);
                }
            }

            #region    watcher for studio
            // The watcher process is started only after every licensing check passed.
            LuanchWatchApp();
            #endregion

            // The base call raises the Startup event only after the checks, so a shutdown above
            // skips it.
            base.OnStartup(e);

            // close splashscreen
            _messAppStart.Dispose();
            _messAppStart = null;
        }

        private void LuanchWatchApp()
        {
            // The semaphore name ends with this process id, e.g. id 4120 gives
            // "GlobalStudioInstance4120"; it starts at count 0 with a maximum of 1.
            string semaphoreName = "GlobalStudioInstance" + Process.GetCurrentProcess().Id.ToString();
            _shundownSemaphore = new System.Threading.Semaphore(0, 1, semaphoreName);

            String strSelf = new Uri(Assembly.GetExecutingAssembly().GetName().CodeBase).LocalPath;
            String strDir = Path.GetDirectoryName(strSelf);
            string strFile = strDir + "/" + _watchAppName + ".exe";
            // The watcher executable in the same folder is given "-pid <id>" for this process.
            string strCmd = " -pid " + Process.GetCurrentProcess().Id.ToString();

            Process.Start(strFile, strCmd);
        }

        /// <summary>
        /// File name, without extension, of the watcher executable that LuanchWatchApp starts.
        /// </summary>
        private static string _watchAppName = "PSWatcher";
        static void TrialReminder(object dispatcher)
        {
            do
            {
                // Sleeps a full day before each new reminder, and stops once RemindTrial returns
                // true.
                Thread.Sleep(System.TimeSpan.FromDays(1));
            } while (!RemindTrial(dispatcher));
        }

        static bool RemindTrial(object dispatcher)
        {
            // Returns true, ending the reminder loop, only when the SKU is neither Trial nor
            // Express.
            var SKUCode = _pixie.SKU;
            if (SKUCode == PixieSKUCode.Trial || SKUCode == PixieSKUCode.Express)
            {
                int remaining = _pixie.TrialDays;

                // Zero days left picks the expired caption; otherwise the caption has the count,
                // e.g. 5 gives the expire text, " 5 ", then the days text.
                bool isTrialOut = (remaining == 0) ? true : false;
                var Caption = isTrialOut ? StringTranslator.GetString("App.TrialExp") : StringTranslator.GetString("App.TrailExpire") + " " + remaining.ToString() + " " + StringTranslator.GetString("App.TrailDays");
                var Message = StringTranslator.GetString("App.UpgradeNow");

                // Invoke runs the message box on the UI dispatcher and waits for its result, so
                // this also works when called from the reminder thread.
                bool isShownTutorial = ((Dispatcher) dispatcher).Invoke((() =>
                {
                    if (!(MessageBoxResult.OK == BraverenMessageBox.Show(Application.Current.MainWindow, Message, Caption, MessageBoxButton.OKCancel)))
                        return false;

                    // OK runs the registered upgrade command if the active model has one; the
                    // result is true either way.
                    ICommand command2 = CommandRegistry.GetActiveModelCommand("HelpTools.ShowTrialToPlus");

                    if (command2 != null)
                        command2.Execute(null);

                    return true;
                }));

                // Cancel on an expired trial shows a final message and shuts the app down.
                if (!isShownTutorial && isTrialOut)
                {

                    Caption = StringTranslator.GetString("App.TrialExp");
                    Message = StringTranslator.GetString("App.TrialOut");
                    BraverenMessageBox.Show(Application.Current.MainWindow, Message, Caption, MessageBoxButton.OK);

                    Application.Current.ShutdownStudio();
                }

                // While still on trial, false is returned after any reminder, so the caller keeps
                // reminding.
                return false;
            }

            return true;

        }

        private void InitExtenders()
        {
            LogStartUpMethod("InitExtenders start");

            // Configure wpf tracing
            ConfigureWpfTracing();
            // The event is published before the extender DLLs are loaded; Start executes it later.
            PublicEvent.Publish<StudioLoaded>(_PEStudioLoaded);
            // The usage statistics the watchers, the asset database and the timeline read.
            PublicInterface.Publish<IStatistics>(new Statistics());

            // Move Extender Manager to Application
            _ExtenderManager = new ExtenderManager();
            // Only DLLs matching these four prefixes are loaded as extenders.
            _ExtenderManager.Pattern = "D_*.dll,S_*.dll,X_*.dll,R_*.dll";
            // Customer release mode is off for beta builds and for TAU installs.
            _ExtenderManager.bCustomerReleaseBuild = (OSVersionUtil.IsBetaBuild(JalreVia.JalreViaRegPath) ||
                                                        OSVersionUtil.IsonTAU(JalreVia.JalreViaRegPath))
                                                            ? false : true;
            _ExtenderManager.Initialize(true, new Guid("E0B51B56-D4FB-4130-BAB3-555CE4CF31AA"));

            // Register extender load timings and rates
            TAUManager.RegisterMeasurement("LoadExtenders", _ExtenderManager.LoadTime, _ExtenderManager.LoadTiming);
            TAUManager.RegisterMeasurement("InitExtenders", _ExtenderManager.InitTime, _ExtenderManager.InitTiming);

            // Settings such as crash helper state, cache folders and default watch folders are
            // applied before the runtime and watchers start.
            InitAppSettings();

            // do this here now so the db is in sync when we start any watchers (wait for watchers option on cmd line is debug only now and not much it vaild since we never wait for 'update')
            _system = PublicInterface.Get<ISystem>();
            using (new GBMess(DebugUser.Perf.Misc.AppStart, "Init Runtime"))
                _system.Start();

            var watcherManager = PublicInterface.Get<IAssetWatcherService>();
            var musicManager = PublicInterface.Get<IPurchaseMusicManager>();
            var pixie = PublicInterface.Get<IPixieHandler>();
            // The handler is attached before any watcher starts, so no early status change is
            // missed by the wait count.
            watcherManager.WatcherActivity += this.OnWatcherActivity;
            _watchersToWaitFor = 0;
            if (_waitForWatchers)
            {
                using (new GBMess(DebugUser.Perf.Misc.AppStart, "Wait for Watchers"))
                {
                    // The count is set before Start; the loop checks it again after each wake, so
                    // several decrements between two waits are handled, and a final Set that comes
                    // after the check still frees WaitOne.
                    _watchersToWaitFor = watcherManager.WatcherCount();
                    watcherManager.Start();
                    while (_watchersToWaitFor > 0)
                        _watcherInitEvent.WaitOne();
                }
            }
            else if (!_initMode)
            {
                watcherManager.Start();
                // The music manager starts only when the pixie handler reports at least one of the
                // two music features.
                bool needStart = false;
                if (null != pixie)
                {
                    if (pixie.IsFeatureEnabled(PixieFeatureenum.TSMSupported))
                    {
                        musicManager.TSMEnable = true;
                        needStart = true;
                    }

                    if (pixie.IsFeatureEnabled(PixieFeatureenum.PremierSupported))
                    {
                        musicManager.MuserkEnable = true;
                        needStart = true;
                    }
                }
                if (needStart)
                    musicManager.Start();

                var dbCreator = PublicInterface.Get<IDbThumbnailCreator>();
                dbCreator.Start(30);	// 30 seconds idle needed before start to avoid first app start slowdown
            }

			LogStartUpMethod("InitExtenders end");
		}

        void OnWatcherActivity(object sender, AssetWatcherActivityEventArgs e)
        {
            if (e.Activity == AssetWatcherActivity.FolderWatcherStatusChanged)
            {
                // The count only goes down while positive, so status changes after the wait do not
                // push it below zero.
                if (_watchersToWaitFor > 0)
                {
                    _watchersToWaitFor--;
                    _watcherInitEvent.Set();
                }
                // Offline folders raise a warning on the UI thread, since this handler runs on a
                // watcher thread; Invoke waits until the warning call returns.
                if (e.Error == AssetWatcherError.FoldersOffline)
                {
                    IErrorHandler errHandler = PublicInterface.Get<IErrorHandler>();
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        errHandler.ReportWarning("RenroTia",
                              StringTranslator.GetString("drivesMissingString") + "\n\n" + e.AssetDescription,
                              StringTranslator.GetString("libraryString"));
                    }));
                }
            }
        }

        /// <summary>
        /// Configure WPF tracing, mosty to supress unwanted warnings
        /// </summary>
        private void ConfigureWpfTracing()
        {
            // supress warning in VS 2008 SP1 dispatcher static builder : Failed to Freeze error
            PresentationTraceSources.FreezableSource.Switch.Level = SourceLevels.Error;
        }

        // If JalreViaNG.exe runs in MTBF/BVT test mode, following code will be executed
        // Passed BVT test no matter the session is quit normally or quit through X button
        public void CountAppStarts()
        {
            LogStartUpMethod("CountAppStarts start");
            // RateManager is started here and stopped in CountAppStops.
            RateManager.Start();

            // GetValue returns null when the counter key does not exist; then nothing is written,
            // so Starts only grows once the key exists.
            object value = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Starts", 0);
            if (value == null)
            {
                value = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Starts", 0);
            }
            if (value != null)
            {
                if (value is int)
                {
                    int nNumber = (int)value;
                    // The counter is written only when it is stored as a DWORD; other value kinds
                    // are left unchanged.
                    Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "Starts", ++nNumber);
                }
            }
            LogStartUpMethod("CountAppStarts end");
        }

        // If JalreViaNG.exe runs in MTBF/BVT test mode, following code will be executed
        // Passed BVT test no matter the session is quit normally or quit through X button
        public void CountAppStopRequests()
        {
            LogStartUpMethod("CountAppStopRequests start");
            // Missing or non-integer counters read as zero; unlike CountAppStarts, the write below
            // creates the key if needed.
            object value = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "StopRequests", 0);
            int nStoptRequests = 0;
            if (value != null)
            {
                if (value is int)
                {
                    nStoptRequests = (int)value;
                }
            }
            object value2 = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Stops", 0);
            int nStops = 0;
            if (value2 != null)
            {
                if (value2 is int)
                {
                    nStops = (int)value2;
                    // StopRequests is raised to at least Stops before incrementing: StopRequests 3
                    // with Stops 5 writes 6.
                    if (nStoptRequests < nStops)
                    {
                        // Should not occur

                        nStoptRequests = nStops;
                    }
                }
            }
            Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "StopRequests", ++nStoptRequests);

            LogStartUpMethod("CountAppStopRequests end");
        }
        /// <summary>
        /// Opens HKLM in the given view; subKeyExist reports whether the subkey opened, and the
        /// result is true only when it holds a string "Product Name", which is returned in
        /// productName.
        /// </summary>
        private bool IsPSActivate(Microsoft.Win32.RegistryView regView, string subKey,ref bool subKeyExist, ref string productName)
        {
            Microsoft.Win32.RegistryKey keyLocalMachine;
            keyLocalMachine = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, regView);

            Microsoft.Win32.RegistryKey key = keyLocalMachine.OpenSubKey(subKey, false);
            if (null != key)
            {
                subKeyExist = true;
                var regValue = key.GetValue("Product Name");
                if (null != regValue)
                {
                    if (regValue is string)
                    {
                        productName = regValue.ToString();
                        return true;
                    }

                }
            }
            else
            {
                subKeyExist = false;
            }

            return false;
        }


        private void InitUEIPInstalledVersion()
        {
            bool IsActivate = false;
            // One entry per earlier version; the first two use the 32-bit-only check with a
            // product-name match, and the rest check both registry views.
            ProductUEIPInfo[] arUEIPInfo= {
                 //16
                new ProductUEIPInfo(false, "SOFTWARE\\Braveren\\Studio 2", "31103.pp2", "31102.pp2", "31101.pp2", "Pinnacle\\Studio\\16.0", "RalveTia 16", "16"),
                //17
                new ProductUEIPInfo(false, "SOFTWARE\\Braveren\\Studio 2", "31110.pp2", "31109.pp2", "31108.pp2", "RalveTia_17", "RalveTia 17", "17"),
                //18
                new ProductUEIPInfo(true, "SOFTWARE\\Braveren\\Studio 18", "31120.pp2", "31121.pp2", "31123.pp2", "RalveTia_18", "RalveTia 18", "18"),
                //19
                new ProductUEIPInfo(true, "SOFTWARE\\Braveren\\Studio 19", "31133.pp2", "31132.pp2", "31131.pp2", "RalveTia_19", "RalveTia 19", "19"),
                //20
                new ProductUEIPInfo(true, "SOFTWARE\\Braveren\\Studio 20", "31143.pp2", "31142.pp2", "31141.pp2", "RalveTia_20", "RalveTia 20", "20"),
                //21
                new ProductUEIPInfo(true, "SOFTWARE\\Braveren\\Studio 21", "31153.pp2", "31152.pp2", "31151.pp2", "RalveTia_21", "RalveTia 21", "21"),
                //22
                new ProductUEIPInfo(true, "SOFTWARE\\Braveren\\Studio 22", "31163.pp2", "31162.pp2", "31161.pp2", "RalveTia_22", "RalveTia 22", "22"),
                //23
                new ProductUEIPInfo(true, "SOFTWARE\\Braveren\\Studio 23", "31173.pp2", "31172.pp2", "31171.pp2", "RalveTia_23", "RalveTia 23", "23"),
                //24
                new ProductUEIPInfo(true, "SOFTWARE\\Braveren\\Studio 24", "31183.pp2", "31182.pp2", "31181.pp2", "RalveTia_24", "RalveTia 24", "24"),
                //25
                new ProductUEIPInfo(true, "SOFTWARE\\Braveren\\Studio 25", "31193.pp2", "31192.pp2", "31191.pp2", "RalveTia_25", "RalveTia 25", "25"),
            };
            foreach (var item in arUEIPInfo)
            {
                // Activation is reset for each entry because IsPSInstalled writes it through ref.
                IsActivate = false;
                bool bInstalled = IsPSInstalled(
                    item.Find32And64Reg, 
                    item.SubKey, 
                    item.PP2ULT, 
                    item.PP2PLS, 
                    item.PP2STD, 
                    item.CacheFolder,item.DefaultProductName, ref IsActivate);
                // Only versions found installed are reported, each with its activation flag.
                if (bInstalled)
                    UEIPAdapter.ReportInstalledVersion(item.Version, IsActivate);
            }

        }

        private bool IsPSInstalled(bool find32And64Reg, string subKey, string pp2ULT,
            string pp2PLS, string pp2STD, string cacheFolder, string defaultProductName, ref bool activation)
        {
            // if regKey 不存在
            //  check %ProgramData%\Pinnacle\pixie
            //      (pp2ult存在, pp2pls存在 or pp2std存在) or
            //      cacheFolder存在
            //  --> Set to UEIP as SN_InstalledVersion(***)
            // 

            string productName = String.Empty;
           
            bool subKeyExist = false;
            // For newer entries the 64-bit view is checked first, and a named product there counts
            // as installed and activated right away.
            if (find32And64Reg)
            {
                activation = IsPSActivate(Microsoft.Win32.RegistryView.Registry64, subKey, ref subKeyExist, ref productName);
                if (activation)
                {
                    return true;
                }
            }

            bool subKeyExistFor32Bit = false;
            // The 32-bit view is always checked; for 32-bit-only entries a product name counts
            // only if it equals the default name, e.g. "Other" does not and the search goes on.
            activation = IsPSActivate(Microsoft.Win32.RegistryView.Registry32, subKey, ref subKeyExistFor32Bit, ref productName);
            if (activation)
            {
                if (find32And64Reg || (!find32And64Reg && productName == defaultProductName))
                {
                    return true;
                }
            }

            // 32-bit-only entries that reach the file checks are reported as not activated.
            if (!find32And64Reg)
                activation = false;

            // For newer entries, an existing subkey in either view counts as installed even
            // without a product name.
            if ((find32And64Reg==true) && (subKeyExist | subKeyExistFor32Bit))
            {
                return true;
            }

            // Otherwise any of the three licence files in the ProgramData folder marks the version
            // as installed.
            string pp2Folder = Environment.GetEnvironmentVariable("ProgramData") + @"\Pinnacle\Pixie\";
            if (Directory.Exists(pp2Folder))
            {
                if (File.Exists(pp2Folder + pp2ULT) ||
                    File.Exists(pp2Folder + pp2PLS) ||
                    File.Exists(pp2Folder + pp2STD))
                {
                    return true;
                }
            }

            // Last check: the cache folder under the local app data folder, found by going one
            // level up from the roaming AppData folder.
            string cacheFolderX = Environment.GetEnvironmentVariable("AppData") + @"\..\Local\" + cacheFolder;
            if (Directory.Exists(cacheFolderX))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Data for one earlier version: which registry views to check, the subkey, three licence
        /// file names, the cache folder, the expected product name and the version label to report.
        /// </summary>
        private struct ProductUEIPInfo
        {
            public ProductUEIPInfo(bool find32And64Reg, string subKey, string pp2ULT,
            string pp2PLS, string pp2STD, string cacheFolder, string defaultProductName, string version)
            {
                this.Find32And64Reg = find32And64Reg;
                SubKey = subKey;
                PP2ULT = pp2ULT;
                PP2PLS = pp2PLS;
                PP2STD = pp2STD;
                CacheFolder = cacheFolder;
                DefaultProductName = defaultProductName;
                Version = version;
            }
            public bool Find32And64Reg;
            public string SubKey;
            public string PP2ULT;
            public string PP2PLS;
            public string PP2STD;
            public string CacheFolder;
            public string DefaultProductName;
            public string Version;
            
        }

        private bool IgnoreMediaFile(string fileName)
        {
            if (this._ueipIngoreMedias != null)
            {
                for (int i = 0; i < this._ueipIngoreMedias.Count; i++)
                {
                    // Only the file name is compared, not the folder, so a same-named file in any
                    // folder is skipped.
                    if (this._ueipIngoreMedias[i].ToLower() == fileName.ToLower())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public void ReportInLibraryToUEIP()
        {
            LogStartUpMethod("ReportInLibraryToUEIP start");
            try
            {
                // Returns at once when no upload is due; the finally block still logs the end for
                // every early return.
                if (!UEIPAdapter.IsNeedUpload())
                {
                    return;
                }
                IAssetTypeRegistry typeReg = PublicInterface.Get<IAssetTypeRegistry>();
                if (typeReg == null)
                {
                    return;
                }

                IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
                if (query == null)
                {
                    return;
                }

                // Type ids are looked up by name and put into the query text as numbers.
                uint audioType = typeReg.GetTypeIdByName("Audio");
                uint videoType = typeReg.GetTypeIdByName("Video");

                //to judge it is medias? You can query DataType to know the media is .mpg or .jpg.
                List<uint> mediaIndex = query.Query(
                                                    "<OR>" +
                                                    "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + audioType.ToString() + "</SELECT>" +
                                                    "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + videoType.ToString() + "</SELECT>" +
                                                    "</OR>",
                                                    DbRecordSortKey.DisplayName,
                                                    DbRecordSortOrder.Ascending,
                                                    DbRecordSortKey.None,
                                                    DbRecordSortOrder.Ascending,
                                                    -1);

                // An empty library returns here, which also skips the effect tag report at the
                // end.
                if (mediaIndex == null || mediaIndex.Count == 0)
                {
                    return;
                }

                IMediaManager mediaManager = PublicInterface.Get<IMediaManager>();
                if (mediaManager == null)
                {
                    return;
                }
                List<UEIPVideo> videos = new List<UEIPVideo>();
                List<UEIPAudio> audios = new List<UEIPAudio>();

                foreach (uint index in mediaIndex)
                {
                    // Only file records are counted; other kinds and listed ignore names are
                    // skipped.
                    DbFileRecord record = query.GetDbObject(index).Record as DbFileRecord;
                    if ((record == null) || IgnoreMediaFile(record.FileName))
                    {
                        continue;
                    }

                    // video media type
                    if (record.AssetType == videoType)
                    {
                        UEIPVideo video = new UEIPVideo();
                        video.format = record.FileExtension;

                        // Video entries query both a video and an audio media object, so the
                        // report carries both codecs when present.
                        var videoMediaObj = mediaManager.GetMediaObject(NormalizedPath(record.FullPath), SourceCategories.Video);
                        if (videoMediaObj != null)
                        {
                            video.videoCodec = videoMediaObj.CodecName;
                        }

                        var audioMediaObj = mediaManager.GetMediaObject(NormalizedPath(record.FullPath), SourceCategories.Audio);
                        if (audioMediaObj != null)
                        {
                            video.audioCodec = audioMediaObj.CodecName;
                        }

                        videos.Add(video);
                    }
                    // audio media type
                    else if (record.AssetType == audioType)
                    {
                        // Since UEIP media tracking does not track our sound effect folder, 
                        // and AfAudioLibrarys do not count as in-library media, we need to explicitly exclude those files from inlibrary media count
                        if (!IsSoundEffect(record.FullPath))
                        {
                            UEIPAudio audio = new UEIPAudio();
                            audio.format = record.FileExtension;

                            var mediaObj = mediaManager.GetMediaObject(NormalizedPath(record.FullPath), SourceCategories.Audio);
                            if (mediaObj != null)
                            {
                                audio.audioCodec = mediaObj.CodecName;
                            }

                            audios.Add(audio);
                        }
                    }
                }

                // The adapter takes arrays by reference, so each list is copied into an array of
                // exact size.
                if (videos.Count > 0)
                {
                    UEIPVideo[] iVideos = new UEIPVideo[videos.Count];
                    videos.CopyTo(iVideos);
                    UEIPAdapter.ReportVideoInLibrary(ref iVideos);
                }

                if (audios.Count > 0)
                {
                    UEIPAudio[] iAudios = new UEIPAudio[audios.Count];
                    audios.CopyTo(iAudios);
                    UEIPAdapter.ReportAudioInLibrary(ref iAudios);
                }

                // Effect tag data is reported only after the media report has run.
                ReportContentTagInfoToUEIP();
            }
            finally
            {
                LogStartUpMethod("ReportInLibraryToUEIP end");
            }
        }

        public void ReportContentTagInfoToUEIP()
        {
            IEffectManager effectManager = PublicInterface.Get<IEffectManager>();
            if (effectManager == null)
            {
                return;
            }

            IAssetTypeRegistry typeReg = PublicInterface.Get<IAssetTypeRegistry>();
            if (typeReg == null)
            {
                return;
            }

            IAssetDbQuery query = PublicInterface.Get<IAssetDbQuery>();
            if (query == null)
            {
                return;
            }

            uint filterType = typeReg.GetTypeIdByName("Filter");
            uint fxType = typeReg.GetTypeIdByName("EffectComposition");
            uint transitionType = typeReg.GetTypeIdByName("Transition");
            uint pipType = typeReg.GetTypeIdByName("Montage");
            uint soundEffectType = typeReg.GetTypeIdByName("SoundStage");
            uint titleType = typeReg.GetTypeIdByName("Title");
            uint titleProjectType = typeReg.GetTypeIdByName("TitleProject");
            uint dvdMenuType = typeReg.GetTypeIdByName("DVDMenu");
            uint menuProjectType = typeReg.GetTypeIdByName("MenuProject");

            List<UEIPEffect> effects = new List<UEIPEffect>();
            // Selects records of the nine effect-related types with a rating of at least zero,
            // combined with a Status condition on a fixed value.
            List<uint> mediaIndex = query.Query(
                                                "<AND>" +
                                                    "<OR>" +
                                                        "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + filterType.ToString() + "</SELECT>" +
                                                        "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + fxType.ToString() + "</SELECT>" +
                                                        "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + transitionType.ToString() + "</SELECT>" +
                                                        "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + pipType.ToString() + "</SELECT>" +
                                                        "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + soundEffectType.ToString() + "</SELECT>" +
                                                        "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + titleType.ToString() + "</SELECT>" +
                                                        "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + titleProjectType.ToString() + "</SELECT>" +
                                                        "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + dvdMenuType.ToString() + "</SELECT>" +
                                                        "<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">" + menuProjectType.ToString() + "</SELECT>" +
                                                    "</OR>" +
                                                    "<SELECT FIELD=\"Rating\" CONDITION=\"GTE\">" + "0" + "</SELECT>" +
                                                    "<SELECT FIELD=\"Status\" CONDITION=\"TNT\">" + "00000002" + "</SELECT>" +
                                                "</AND>",
                                                DbRecordSortKey.DisplayName,
                                                DbRecordSortOrder.Ascending,
                                                DbRecordSortKey.None,
                                                DbRecordSortOrder.Ascending,
                                                -1);

            foreach (uint index in mediaIndex)
            {
                DbRecord record = query.GetDbObject(index).Record;
                if (record == null)
                {
                    continue;
                }

                // Only items the user rated, tagged or marked favorite are reported.
                if (record.Rating != 0 || record.TagList.Count > 0 || record.IsFavorites)
                {
                    UEIPEffect effect = new UEIPEffect();
                    
                    // A sub-record takes its effect data from its super record, which replaces any
                    // direct cast result.
                    DbFxRecord fxRecord = record as DbFxRecord;
                    
                    DbSubRecord subRecord = record as DbSubRecord;
                    if (subRecord != null)
                    {
                        fxRecord = subRecord.SuperRecord as DbFxRecord;
                    }

                    //Studio report montage name with no catalog name to UEIP in case of Motions and customer designed Montages.
                    if (fxRecord != null)
                    {
                        OperatorId oid = new OperatorId(fxRecord.EngineGuid, fxRecord.EffectGuid, fxRecord.UIGuid);
                        // Montage names get the group name and a space before the unique name,
                        // e.g. group "G" and name "N" give "G N"; other effect types use the
                        // unique name alone.
                        effect.name = (record.AssetType == pipType ? effectManager.GetMontageGroupNameByOperatorId(oid) + " " : string.Empty) + effectManager.GetUniqueNameByOperatorId(oid);
                    }
                    else
                        effect.name = record.DisplayName;

                    effect.rating = (uint)record.Rating;
                    effect.tag = "";
                    // Filters and effect compositions both count as filter; a type outside these
                    // branches keeps the default type value.
                    if (record.AssetType == filterType || record.AssetType == fxType)
                    {
                        effect.type = UEIPEffectType.UEIPEffectFilter;
                    }
                    else if (record.AssetType == transitionType)
                    {
                        effect.type = UEIPEffectType.UEIPEffectTransition;
                    }
                    else if (record.AssetType == pipType)
                    {
                        effect.type = UEIPEffectType.UEIPEffectMontage;
                    }
                    else if (record.AssetType == soundEffectType)
                    {
                        effect.type = UEIPEffectType.UEIPEffectMusic;
                    }
                    else if (record.AssetType == titleType || record.AssetType == titleProjectType)
                    {
                        effect.type = UEIPEffectType.UEIPEffectTitle;
                    }
                    else if (record.AssetType == dvdMenuType || record.AssetType == menuProjectType)
                    {
                        effect.type = UEIPEffectType.UEIPEffectMenu;
                    }


                    // UEIP report one tag string instead of mulity
                    foreach (string tag in record.TagList)
                    {
                        effect.tag += tag + ";";
                    }
                    if (effect.tag.Length > 0)
                        effect.tag= effect.tag.Remove(effect.tag.Length - 1); 

                    effect.favorite = record.IsFavorites;

                    effects.Add(effect);
                }
            }

            if (effects.Count > 0)
            {
                UEIPEffect[] iEffects = new UEIPEffect[effects.Count];
                effects.CopyTo(iEffects);
                UEIPAdapter.ReportEffectTaggingInLibrary(ref iEffects);
            }
        }

        // "G:\\\\\\\test\\232" -> "G:\test\232", 
        // "\\G:\\232\\\\\\\test\\232.mp3" -> "G:\232\test\232.mp3", 
        private string NormalizedPath(string path)
        {
            // Prj path begins with '\\', so in the first step, the first b null is needed to avoid missing '\\'.
            string normalized = path.Replace('/', '\\').TrimEnd('\\');
            // temp is null on the first pass so the loop does not overwrite normalized before the
            // first replace.
            string temp = null;
            do
            {
                if (temp != null)
                {
                    normalized = temp;
                }
                // Each pass turns doubled backslashes into one; the loop ends when a pass no
                // longer shortens the string, e.g. three backslashes become two, then one, then
                // stay.
                temp = normalized.Replace("\\\\", "\\");
            } while (temp.Length < normalized.Length);

            return temp;
        }

        private bool IsSoundEffect(string path)
        {
            // The candidate path gets backslashes and lower case before the prefix test.
            path = path.Replace('/', '\\');
            path = path.ToLower();

            bool isSoundEffect = false;
            var watcherManager = PublicInterface.Get<IAssetWatcherService>();

            var soundEffectWatcher = watcherManager.GetWatcherByName("soundeffectfolders") as IFolderWatcher;
            if (soundEffectWatcher != null)
            {
                foreach (WatchFolder folder in soundEffectWatcher.Folders)
                {
                    string folderPath = folder.Path.ToLower();
                    // A case-insensitive prefix test: the file counts as a sound effect when its
                    // path starts with any folder of the sound effect watcher.
                    if (string.CompareOrdinal(folderPath, 0, path, 0, folderPath.Length) == 0)
                    {
                        isSoundEffect = true;
                        break;
                    }
                }
            }

            return isSoundEffect;
        }

        private bool IsFirstTimeToStart()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings == null)
            {
                return false;
            }

            // Reads the flag with a default of true; the first non-init-mode call clears it and
            // returns true, and later calls return false.
            bool virginStart = settings.ReadSettingBool("Desktop", "IsFirstTimeToStart", true);
            if (virginStart && !_initMode)
            {
                settings.WriteSettingBool("Desktop", "IsFirstTimeToStart", false);
            }
            else
            {
                // In init mode the flag is left unchanged and false is returned, so a later normal
                // run still counts as the first.
                virginStart = false;
            }

            return virginStart;
        }

        // If JalreViaNG.exe runs in MTBF/BVT test mode, following code will be executed
        // Passed BVT test no matter the session is quit normally or quit through X button
        public void CountAppStops()
        {
            LogStartUpMethod("CountAppStops start");
            // The first-start flag is read here during shutdown, so the first normal session
            // reports true when it stops.
            UEIPAdapter.Stop(IsFirstTimeToStart());
            RateManager.Stop();
            
            object value = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Stops", 0);
            int nStops = 0;
            if (value != null)
            {
                if (value is int)
                {
                    nStops = (int)value;
                }
            }
            // Stops starts at 1 when missing and is written in any case, creating the key if
            // needed.
            Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "Stops", ++nStops);
            value = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Starts", 0);
            if (value != null)
            {
                if (value is int)
                {
                    int nNumber = (int)value;
                    // The current start count is copied to "Starts@Stop" so both counters can be
                    // compared from the same stop.
                    Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "Starts@Stop", nNumber);
                }
            }
            LogStartUpMethod("CountAppStops end");
        }

        // If JalreViaNG.exe runs in MTBF/BVT test mode, following code will be executed
        // Passed BVT test no matter the session is quit normally or quit through X button
        public void CountAppShutdowns()
        {
            LogStartUpMethod("CountAppShutdowns start");
            // -1 is the missing marker; a valid count is simply incremented.
            object value = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "CompleteShutdowns", -1);
            int nCompleteShutdowns = -1;
            if (value != null && value is int && (int)value != -1)
            {
                nCompleteShutdowns = (int)value;
                Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "CompleteShutdowns", ++nCompleteShutdowns);
            }
            else
            {
                //Should never happen
                nCompleteShutdowns = 1;
                object value2 = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Stops", 0);
                if (value2 != null)
                {
                    if (value2 is int)
                    {
                        int nStops = (int)value2;
                        nCompleteShutdowns = nStops;

                    }
                }
                Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "CompleteShutdowns", nCompleteShutdowns);
            }
            LogStartUpMethod("CountAppShutdowns end");
        }

        private void InitUEIP()
        {
            LogStartUpMethod("InitUEIP start");
            // The thread is a foreground thread, so the process does not end before it finishes.
            new Thread(() =>
            {
                LogStartUpMethod("InitUEIP thread start");
                Version buildVer = null;
                PixieSKUCode skuCode;

                // Product info has to be set before InitUEIPInstalledVersion and Start; build
                // number, SKU and serial each open their own licensing object.
                UEIPAdapter.SetProductInfo(
                    "RalveTia 25",
                    "<UEIP_PRODUCT_ID>",
                    GetBuildNum(out buildVer),
                    GetSku(out skuCode),
                    GetSerialNumber(),
                    JalreVia.GetLanguage()
                    );

                InitUEIPInstalledVersion();

                UEIPAdapter.Start();

                // A welcome window created for this SKU and build is destroyed again at once,
                // without being shown here.
                IntPtr hWnd = JalreVia.GetIPPWelcomeBookWindow(skuCode, buildVer, IntPtr.Zero); // hwnd = NULL
                if (hWnd != IntPtr.Zero)
                {
                    JalreVia.DestroyWelcomeBookWindow(hWnd);
                }

                // IsInit is set under the manager's lock so that threads using the same lock see
                // it.
                lock (WelcomeHandleManager.Instance.GetLock())
                {
                    WelcomeHandleManager.Instance.IsInit = true;
                }
                LogStartUpMethod("InitUEIP thread end");

            }).Start();
            LogStartUpMethod("InitUEIP end");
        }

        private string GetSerialNumber()
        {
            Braveren.Pixie.CPixie pixie = new Braveren.Pixie.CPixie();
            string bstrSerNum = string.Empty;
            if (null != pixie)
            {
                // Each PixieInit is matched by PixieFree; trial builds keep the empty serial.
                pixie.PixieInit();
                if (!pixie.IsStudioTrial())
                {
                    pixie.GetSerialNumber(ref bstrSerNum);
                }
                pixie.PixieFree();
            }
            return bstrSerNum;
        }

        private string GetBuildNum(out Version buildVersion)
        {
            string bstrBuildNum = "0";
            Braveren.Pixie.CPixie.GetBuildNumber(ref bstrBuildNum);
            buildVersion = new Version(bstrBuildNum);
            return buildVersion.ToString();
        }

        private string GetSku(out PixieSKUCode code)
        {
            Braveren.Pixie.CPixie pixie = new Braveren.Pixie.CPixie();
            code = PixieSKUCode.Express;
            string skuname = "STD";
            if (null != pixie)
            {
                pixie.PixieInit();
                // Ultimate is checked before Plus; anything else stays "STD" with the Express
                // code.
                if (pixie.IsStudioUltimate())
                {
                    skuname = "ULT";
                    code = PixieSKUCode.Ultimate;
                }
                else if (pixie.IsStudioPlus())
                {
                    skuname = "PLS";
                    code = PixieSKUCode.Plus;
                }
                pixie.PixieFree();
            }
            return skuname;
        }

        private void InitAppSettings()
        {
            var settings = PublicInterface.Get<ISettings>();
            if (settings == null)
                return;

            // Crash reporting is on by default; a stored false disables the native helper set up
            // in ParseCommandline.
            bool status = settings.ReadSettingBool("ErrorHandler", "CrashHelperStatus", true);
            if (false == status)
            {
                App.DisableCrashHelper();
            }

            {
                //thumbnail
                ICache cache = Caches.ThumbnailCache;
                if (cache != null)
                {
                    // Thumbnail and waveform caches each get a folder under the user scratch path,
                    // keep up to 500 requests in memory, and use one worker thread.
                    cache.Directory = settings.ExpandSymbolicPath("?{UserCompanyScratch}NGThumbnails/");
                    cache.MemCacheKeepRequestsCount = 500;
                    cache.WorkerThreadCount = 1;
                }
            }

            {
                //waveform
                ICache cache = Caches.AudioSampleCache;
                if (cache != null)
                {
                    cache.Directory = settings.ExpandSymbolicPath("?{UserCompanyScratch}NGAudioSamples/");

                    cache.MemCacheKeepRequestsCount = 500;
                    cache.WorkerThreadCount = 1;
                }
            }

            var watcherManager = PublicInterface.Get<IAssetWatcherService>();
            IFolderWatcher fWatcher = null;
            //Studio needs to allow change and edit release build.
            bool onTAU = OSVersionUtil.IsonTAU(JalreVia.JalreViaRegPath);

            if (null != watcherManager)
            {
                foreach (var watcher in watcherManager.Watchers)
                {
                    fWatcher = watcher as IFolderWatcher;
                    if (fWatcher != null)
                    {
                        // Every folder watcher tracks all event kinds, whatever the mode.
                        fWatcher.TrackedEvents = FolderWatcherEvents.All;
                        string strAdd;

                        // Default folders are added only to the "watchfolders" watcher, only in
                        // init mode, and only while it has no folders, which is what a false
                        // MoveNext on its enumerator shows.
                        if (!fWatcher.Folders.GetEnumerator().MoveNext() && _initMode && fWatcher.Name == "watchfolders")
                        {
                            // Each symbolic folder is expanded and given backslashes, but added
                            // only on TAU installs.
                            strAdd = settings.ExpandSymbolicPath("?{UserVideo}");
                            if (strAdd != null)
                            {
                                strAdd = strAdd.Replace('/', '\\');
                                if (onTAU)
                                    fWatcher.AddFolder(strAdd, FolderWatcherOptions.Video | FolderWatcherOptions.AutoClean);
                            }

                            strAdd = settings.ExpandSymbolicPath("?{UserMusic}");
                            if (strAdd != null)
                            {
                                strAdd = strAdd.Replace('/', '\\');
                                if (onTAU)
                                    fWatcher.AddFolder(strAdd, FolderWatcherOptions.Music | FolderWatcherOptions.AutoClean);
                            }

                            strAdd = settings.ExpandSymbolicPath("?{UserPictures}");
                            if (strAdd != null)
                            {
                                strAdd = strAdd.Replace('/', '\\');
                                if (onTAU) // Do not add to watcher folder from Settings.xml for Onetouch Release builds.
                                    fWatcher.AddFolder(strAdd, FolderWatcherOptions.Still | FolderWatcherOptions.AutoClean);
                            }

                            strAdd = settings.ExpandSymbolicPath("?{AllPictures}");
                            if (strAdd != null)
                            {
                                strAdd = strAdd.Replace('/', '\\');
                                if (onTAU)
                                    fWatcher.AddFolder(strAdd, FolderWatcherOptions.Still | FolderWatcherOptions.AutoClean);
                            }

                            strAdd = settings.ExpandSymbolicPath("?{AllVideo}");
                            if (strAdd != null)
                            {
                                strAdd = strAdd.Replace('/', '\\');
                                if (onTAU)
                                    fWatcher.AddFolder(strAdd, FolderWatcherOptions.Video | FolderWatcherOptions.AutoClean);
                            }

                            strAdd = settings.ExpandSymbolicPath("?{AllMusic}");
                            if (strAdd != null)
                            {
                                strAdd = strAdd.Replace('/', '\\');
                                if (onTAU)
                                    fWatcher.AddFolder(strAdd, FolderWatcherOptions.Music | FolderWatcherOptions.AutoClean);
                            }

                            // The folder list is written back to storage even when no folder was
                            // added.
                            fWatcher.WriteFoldersToStorage();
                        }
                    }
                }
            }
        }

        public void ShutdownExtenders()
        {
            LogStartUpMethod("ShutdownExtenders start");
            if (_ExtenderManager != null)
            {
                _ExtenderManager.Shutdown();
            }

            // The cursor helper is shut down even when no extender manager was created.
            CursorHelper.ShutDown();

            LogStartUpMethod("ShutdownExtenders end");
        }

        private static void ResetPinnacleDeleteSettingsXML()
        {
            try
            {
                var settings = PublicInterface.Get<ISettings>();
                // The settings file is removed only when the reset flag is set.
                if ((settings != null) && (JalreVia.IsResetPinnacle == true))
                {
                    string filepath = settings.ExpandSymbolicPath("?{UserCompanyVersData}Settings/") + "Settings.xml";
                    // Errors are swallowed because this is the last step of Main and nothing
                    // follows that could handle them.
                    if (File.Exists(filepath))
                        File.Delete(filepath);
                }
            }
            catch (Exception)
            { }
        }
    }
}
