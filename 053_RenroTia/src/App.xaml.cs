/*
 * Runs the studio's start-up and shut-down sequence around WPF's Application. Main ends early if
 * another studio process is running, and it relaunches through the launcher executable unless the
 * launcher is running, -developer is given or a debugger is attached. Otherwise it calls Init,
 * which checks the .NET runtimes and parses the command line into language, dump and project
 * settings and installs the unhandled-exception handler. It then takes the named mutex, loads
 * extenders and starts the runtime and asset watchers, and Start blocks in Run until the
 * application closes. After that it updates the MTBF counters in the registry, shuts the extenders
 * down and releases the mutex; static dump flags and _pixie link the handler and the trial
 * reminder thread to this sequence.
 */
using System;
using System.Data;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

using Mess = Braveren.AppFramework.GBMess;

namespace RenroTia
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, ControlAppDomain = true)]
    public partial class App : Application
    {
        /// <summary>
        /// Value that Marshal.GetLastWin32Error returns after CreateMutex when a mutex with that
        /// name was already created; SetRalveTiaMutex compares against it.
        /// </summary>
        public const Int32 ERROR_ALREADY_EXISTS = 183;

        [DllImport("User32.dll")]
        private static extern Int32 SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// GetProcessCount uses this to show the main window of the other running instance.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern Int32 ShowWindow(IntPtr hWnd, Int32 nCmdShow);

        /// <summary>
        /// SetLastError = true is needed so that Marshal.GetLastWin32Error reports the error left
        /// by this call.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern IntPtr CreateMutex(IntPtr lpMutexAttributes, bool bInitialOwner, string lpName);

        /// <summary>
        /// ReleaseRalveTiaMutex uses this to close the mutex handle kept in ipHMutex.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hMutex);

        /// <summary>
        /// Created in InitExtenders; it stays null if Main returns before that, which is why
        /// ShutdownExtenders checks it.
        /// </summary>
        private ExtenderManager _ExtenderManager;
        /// <summary>
        /// Published as the StudioLoaded event in InitExtenders and executed later in Start, so
        /// subscribers that extenders register in between receive it.
        /// </summary>
        private PublishEvent_StudioLoaded _PEStudioLoaded = new PublishEvent_StudioLoaded();
        /// <summary>
        /// Copied from CommandLine.InitMode in ParseCommandline. In init mode Start returns without
        /// running the message loop, and InitExtenders starts the watcher service only when -wait
        /// is also given.
        /// </summary>
        private Boolean _initMode;
        /// <summary>
        /// Set by the -wait switch; it makes InitExtenders block until every asset watcher reports
        /// InitCompleted.
        /// </summary>
        private Boolean _waitForWatchers;
        /// <summary>
        /// Counter shared with OnWatcherActivity, which decrements it once per InitCompleted event
        /// while it is above zero.
        /// </summary>
        private Int32 _watchersToWaitFor;
        /// <summary>
        /// Auto-reset, so each Set wakes the wait loop in InitExtenders once, and the loop then
        /// checks the counter again.
        /// </summary>
        private System.Threading.AutoResetEvent _watcherInitEvent = new System.Threading.AutoResetEvent(false);
        /// <summary>
        /// Opened first thing in Main and disposed at the end of OnStartup, so it measures start-up
        /// up to the main window.
        /// </summary>
        private static Mess _messAppStart;
        /// <summary>
        /// Stays null when version.ini is missing; GetDumpName then leaves the version digits out
        /// of the dump name.
        /// </summary>
        private static System.Version _BuildVersion;
        private static String _BuildName;
        private static String _MachineName;
        /// <summary>
        /// Dump file base name chosen by GetDumpName; it is set only when WER is enabled or the
        /// build is a beta.
        /// </summary>
        private static String _DumpName;
        /// <summary>
        /// These three flags are set in ParseCommandline and read by AppDomainUnhandledException;
        /// with _bReleaseBehavior true, the handler writes no log, stack file or dump.
        /// </summary>
        private static Boolean _bWriteMinidump = false;
        private static Boolean _bWriteMicrodump = false;
        private static Boolean _bReleaseBehavior = false;
        /// <summary>
        /// Becomes true only after Start returns, so an unhandled exception during the shutdown
        /// steps ends the process through Kill in AppDomainUnhandledException.
        /// </summary>
        private static Boolean _userTerminated = false;
        /// <summary>
        /// Looked up in OnStartup; RemindTrial reads SKU and trial days from it, including on the
        /// background reminder thread.
        /// </summary>
        private static IPixieHandler _pixie = null;

        private static String _MovieProjectofCommandline = "";
        /// <summary>
        /// The setter also stores the path in EditorHelper.OpeningProjectPath and sets
        /// EditorHelper.FireOpeningProjectEditor to FireMovieEditor. The disc and bundle properties
        /// below write the same two EditorHelper members, so the last one assigned decides which
        /// project opens.
        /// </summary>
        private static String MovieProjectofCommandline
        {
            set
            {
                EditorHelper.OpeningProjectPath = _MovieProjectofCommandline = value;
                EditorHelper.FireOpeningProjectEditor = EditorHelper.FireMovieEditor;
            }
            get
            {
                return _MovieProjectofCommandline;
            }
        }

        private static String _DiscProjectofCommandline = "";
        /// <summary>
        /// Same as the movie property, but it sets FireOpeningProjectEditor to FireDVDEditor.
        /// </summary>
        private static String DiscProjectofCommandline
        {
            set
            {
                EditorHelper.OpeningProjectPath = _DiscProjectofCommandline = value;
                EditorHelper.FireOpeningProjectEditor = EditorHelper.FireDVDEditor;
            }
            get
            {
                return _DiscProjectofCommandline;
            }
        }

        private static String _ProjectBundleofCommandline = "";
        /// <summary>
        /// Same pattern, but bundles use EditorHelper.OpenAssetInLibrary instead of an editor.
        /// </summary>
        private static String ProjectBundleofCommandline
        {
            set
            {
                EditorHelper.OpeningProjectPath = _ProjectBundleofCommandline = value;
                EditorHelper.FireOpeningProjectEditor = EditorHelper.OpenAssetInLibrary;
            }
            get
            {
                return _ProjectBundleofCommandline;
            }
        }

        /// <summary>
        /// Per-user registry key that holds the Starts, StopRequests, Stops, Starts@Stop and
        /// CompleteShutdowns counters written by the Count methods.
        /// </summary>
        private static String MTBFREGKEY = "HKEY_CURRENT_USER\\Software\\" + JalreVia.JalreViaRegPath + "\\MTBF";

        private Braveren.TaltaNia.ISystem _system;

        /// <summary>
        /// Runs in Main before the single-instance check, so the build name and resources are set
        /// even when that process then exits at once.
        /// </summary>
        public App()
        {
            _BuildName = GetBuild();

            System.Reflection.Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The assembly's module name without its extension, for example "X.exe" becomes "X",
            // names the assembly in the pack URI below.
            System.String name = System.IO.Path.GetFileNameWithoutExtension(executingAssembly.ManifestModule.ScopeName);

            System.Windows.ResourceDictionary rd = new System.Windows.ResourceDictionary();
            rd.Source = new System.Uri(String.Format("pack://application:,,,/{0};Component/Resources.xaml", name), System.UriKind.Absolute);
            // Merging into Current.Resources works here because the Application instance being
            // constructed is already Application.Current.
            Current.Resources.MergedDictionaries.Add(rd);

            // 100L * 6 * 1024 * 1024 is 629,145,600 bytes (600 MiB) on a 64-bit OS; the 32-bit
            // branch reports half that, 314,572,800 bytes. The L suffix makes the product a long,
            // which is the type AddMemoryPressure takes.
            if (OSVersionUtil.Is64BitOS)
            {
                GC.AddMemoryPressure(100L * 6 * 1024 * 1024);
            }
            else
            {
                GC.AddMemoryPressure(100L * 3 * 1024 * 1024);
            }
        }

        /// <summary>
        /// Registered at the end of ParseCommandline. Unless release behaviour was chosen, it
        /// traces the exception and writes its text to a file next to the managed dump, then writes
        /// a mini or micro dump as the flags say. If the user had already ended the session, it
        /// then kills the current process.
        /// </summary>
        private static void AppDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (_bReleaseBehavior == false)
            {
                DebugLog.Traceln(0, 0, "---------------------------------------------------------------------");
                DebugLog.Traceln(0, 0, "MANAGED EXCEPTION HANDLER: {0}", e.ExceptionObject.ToString());
                DebugLog.Traceln(0, 0, "---------------------------------------------------------------------");
                String fname = Braveren.AppFramework.MiniDump.DumpFileManaged;
                // Drops the last four characters of the dump file name, for example "a.dmp"
                // becomes "a - stack.txt"; the name must therefore be at least four characters
                // long.
                fname = fname.Substring(0, fname.Length - 4) + " - stack.txt";
                System.IO.StreamWriter w = new System.IO.StreamWriter(fname);
                w.WriteLine(e.ExceptionObject.ToString());
                w.Close();

                if (_bWriteMinidump == true)
                {
                    Braveren.AppFramework.MiniDump.Write();
                }

                if (_bWriteMicrodump == true)
                {
                    Braveren.AppFramework.MiniDump.WriteTyp(Braveren.AppFramework.MiniDump.Typ.Micro);
                }
            }

            // Kill ends this process; WaitForExit waits at most 10,000 ms. Each exception Kill or
            // WaitForExit can raise is caught and ignored.
            if (_userTerminated)
            {
                Process p = Process.GetCurrentProcess();
                if (p != null)
                {
                    try
                    {
                        p.Kill();
                        p.WaitForExit(10000);
                    }
                    catch (NotSupportedException)
                    {
                        ;
                    }
                    catch (InvalidOperationException)
                    {
                        ;
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        ;
                    }
                    catch (System.SystemException)
                    {
                        ;
                    }
                }
            }
        }

        /// <summary>
        /// WPF needs the UI thread to be single-threaded apartment, which is why Main carries this
        /// attribute.
        /// </summary>
        [STAThread]
        static public void Main()
        {
            // The result callback is TAUManager.TauMessResult, so this start-up measurement is
            // reported through TAUManager when OnStartup disposes it.
            _messAppStart = new Mess(DebugUser.Perf.Misc.AppStart, "Application Start", new GBMessResult(TAUManager.TauMessResult), "AppStart");

            App MyApp = new App();
            // The count includes this process. A result above one means another instance exists,
            // and with exactly two that instance's window is shown before this one returns.
            if (MyApp.GetProcessCount(JalreVia.JalreViaNGExeName, true) > 1)
            {
                return;
            }

            // With a debugger attached, the launcher check is skipped and the studio starts
            // directly.
            if(!Debugger.IsAttached)
            {
                String[] args = Environment.GetCommandLineArgs();
                String cmdLine = String.Empty;
                for (int i = 1; i < args.Length; i++)
                {
                    // Arguments that contain a space are quoted again so the relaunch gets the
                    // same arguments, for example ["app", "my file", "-wait"] becomes "\"my file\"
                    // -wait ".
                    cmdLine += (args[i].Contains(" ") ? "\"" + args[i] + "\"" : args[i]) + " ";
                }
                Boolean developer = false;
                // Only the exact spellings -developer and -Developer are matched.
                for (int i = 1; i < args.Length; i++)
                {
                    switch (args[i])
                    {
                        case "-developer":
                        case "-Developer":
                            developer = true;
                            break;
                    }
                }
                // Unless -developer is given, this executable only runs when a process named
                // JalreVia.JalreViaExeName is already present; otherwise it relaunches that
                // executable with the same arguments plus -restart and exits.
                if ((developer == false)                  && 
                    (MyApp.GetProcessCount(JalreVia.JalreViaExeName, false) == 0))
                {
                    // CodeBase is a URI, so the file: prefix is removed from this directory before
                    // it is joined with a forward slash and passed to Process.Start.
                    String path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
                    String filePath = path.Replace("file:\\", "") + "/" + JalreVia.JalreViaExeName + ".exe";
                    String argument = cmdLine + " -restart ";
                    // The relaunched launcher receives the original arguments followed by
                    // -restart.
                    Process.Start(filePath, argument);
                    // The App constructed above is Application.Current, and Main returns right
                    // after shutting it down without running any other start-up step.
                    Application.Current.Shutdown();
                    return;
                }
            }

            // This must run on the UI thread before the extenders load, because that thread's work
            // is what the wait cursor follows.
            AutoWaitCursor.InitFromUIThread(300);

            _userTerminated = false;
            // Init returns false only after showing a missing-runtime message; nothing else is set
            // up in that case, not even the exception handler.
            if (MyApp.Init() == false)
            {
                return;
            }

            // The mutex stays owned by this process until ReleaseRalveTiaMutex at the end of Main;
            // the return value is not checked here.
            MyApp.SetRalveTiaMutex();

            // Extenders must be loaded and the runtime started before InitializeComponent and
            // Start, because Start looks up IDesktop from what they register.
            MyApp.InitExtenders();
            MyApp.InitializeComponent();
            MyApp.CountAppStarts();

            // Blocks in Run until the application closes, or returns at once in init mode or when
            // no IDesktop is registered.
            MyApp.Start();

            _userTerminated = true;

            CommandDump.WriteCommand("Application close triggered");

            // The counters are updated in a fixed order: StopRequests, Stops, then extender
            // shutdown, then CompleteShutdowns. A failure while the extenders shut down therefore
            // leaves Stops ahead of CompleteShutdowns.
            MyApp.CountAppStopRequests();

            MyApp.CountAppStops();

            MyApp.ShutdownExtenders();

            MyApp.CountAppShutdowns();

            MyApp.ReleaseRalveTiaMutex();

            CommandDump.WriteCommand("Leaving Main() normally");
        }

        /// <summary>
        /// Checks .NET 3.5 and then 3.0, stopping at the first one missing. Command-line parsing,
        /// and with it the exception handler, runs only when both are present.
        /// </summary>
        bool Init()
        {
            if (DotNetVersion.IsNetfx35Installed() == false)
            {
                String strCaption = StringTranslator.GetString("App.Netfx35ErrorCaption");
                String strErrorMessage = StringTranslator.GetString("App.Netfx35ErrorMessage");
                MessageBox.Show(strErrorMessage, strCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            if (DotNetVersion.IsNetfx30Installed() == false)
            {
                String strCaption = StringTranslator.GetString("App.Netfx30ErrorCaption");
                String strErrorMessage = StringTranslator.GetString("App.Netfx30ErrorMessage");
                MessageBox.Show(strErrorMessage, strCaption, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }


            ParseCommandline();

            return true;
        }

        String GetBuild()
        {
            String path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
            String filePath = path.Replace("file:\\", "") + "/version.ini";
            if (System.IO.File.Exists(filePath) == false)
            {
                return "Elromex";
            }
            System.IO.StreamReader sr = new System.IO.StreamReader(filePath);
            String buildLine = sr.ReadLine();
            buildLine = sr.ReadLine();
            buildLine = buildLine.Replace("BuildNr=", "");
            _BuildVersion = new System.Version(buildLine);
            return "Elromex " + _BuildVersion.MinorRevision;
        }

        String GetDumpName(String BuildName, String MachineName)
        {
            String filename = "";
            String dumptype = " MiniDump ";
            if (_bWriteMicrodump == true)
            {
                dumptype = " MicroDump ";
            }

            // Without _BuildVersion the version fields below are left out of the name.
            for (int attempt = 1; attempt < 100; attempt++)
            {
                filename   = MachineName;
                filename += " ";
                filename += BuildName;
                filename += dumptype;
                filename += System.DateTime.Today.Year.ToString();
                filename += " ";
                filename += System.DateTime.Today.Month.ToString();
                filename += " ";
                filename += System.DateTime.Today.Day.ToString();
                filename += " ";
                // The space written after the attempt number keeps attempt 1 from matching files
                // of attempt 10 or later in the prefix search.
                filename += attempt;
                filename += " ";
                if (_BuildVersion != null)
                {
                    filename += _BuildVersion.Build;
                    filename += _BuildVersion.Minor;
                    filename += _BuildVersion.Major;
                }

                try
                {
                    String[] matchingfiles;
                    // If this throws, for example because the dump directory does not exist, the
                    // exception is logged and the next attempt number is tried.
                    matchingfiles = System.IO.Directory.GetFiles(MiniDump.DumpPath,filename + "*");
                    if ( (matchingfiles == null) || (matchingfiles.Length == 0))
                    {
                        return filename;
                    }
				}
				catch(Exception ex)
				{
					ResDebug.wPrintf(0, 0, "Exception: " + ex + " occurred in App::GetDumpName");
				}

                // file was found so try with next attempt number
            }

            // finding filename was not possible (after multiple attempts)
            // then default to what ever name we currently have
            return filename;
        }

        /// <summary>
        /// Defaults are a micro dump and a command dump with no mini dump. Switches are read in
        /// order, so the last dump switch wins. Any other argument is tested as a project path and
        /// also joined into CmdLine for a second test below.
        /// </summary>
        void ParseCommandline()
        {
            String[] args = Environment.GetCommandLineArgs();
            Boolean  minidump = false;
            Boolean  microdump = true;
            Boolean  commanddump = true;
            Boolean  bLanguageThere = false;
            Boolean  bProjectThere = false;
            String   CmdLine = "";

            // Read before the switches, so -wait can be combined with init mode.
            _initMode = CommandLine.InitMode;

            for (int i = 1; i < args.Length; i++) 
            {
                switch (args[i])
                {
                    // A culture that cannot be created is ignored, which leaves bLanguageThere
                    // false so the registry language is used. A trailing -l with no value is
                    // ignored too.
                    case "-l":
                        if (args.Length > (i + 1))
                        {
                            i++;
                            String lang = args[i];
                            try
                            {
                                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                                bLanguageThere = true; // no registry check 
                            }
                            catch
                            {
                            }
                        }
                        break;
                    case "-wait":
                        _waitForWatchers = true;
                        break;

                    case "-minidump":
                        minidump = true;
                        microdump = false;
                        break;

                    case "-microdump":
                        minidump = false;
                        microdump = true;
                        break;

                    case "-nodump":
                        minidump = false;
                        microdump = false;
                        break;

                    case "-nocommanddump":
                        commanddump = false;
                        break;
                    case "-profile":
                        WpfProfiler.ProfilingEnabled = true;
                        break;

                    // The value after -sku is skipped so it is not mistaken for a project path.
                    case "-sku":
                        if (args.Length > (i + 1))
                        {
                            i++;
                        }
                        break;

                    default:
                        // this is a project?
                        String Path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
                        // CodeBase gives the assembly directory in URI form. An argument equal to
                        // it is ignored; every other unrecognised argument, unknown switches
                        // included, is treated as a possible project path.
                        if (Path != args[i])
                        {

                            Path = args[i];
                            Path = Path.ToLower();
                            // Paths of ten characters or fewer are not tested, which also keeps
                            // the 9- and 4-character Substring calls below in range.
                            if (Path.Length > 10)
                            {
                                if (Path.EndsWith(ProjectFileTypes.ProjectFileTypeExtended, StringComparison.InvariantCultureIgnoreCase) == true)
                                {
                                    if (System.IO.File.Exists(args[i]) == true)
                                    {
                                        MovieProjectofCommandline = args[i];
                                        bProjectThere = true;
                                    }
                                }
                                else if (Path.Substring(Path.Length - 9, 9) == ProjectFileTypes.DVDFileTypeExtended.ToLower())
                                {
                                    if (System.IO.File.Exists(args[i]) == true)
                                    {
                                        DiscProjectofCommandline = args[i];
                                        bProjectThere = true;
                                    }
                                }
                                else if (Path.Substring(Path.Length - 4, 4) == ProjectFileTypes.ProjectBundleExt.ToLower())
                                {
                                    ProjectBundleofCommandline = args[i];
                                    bProjectThere = true;
                                }
                            }

                            if (CmdLine.Length > 0)
                            {
                                CmdLine += " ";
                            }
                            // The lowercased argument is added to a space-separated string, so an
                            // unquoted path split into several arguments is joined back, for
                            // example "c:\my" and "film.ext" become "c:\my film.ext".
                            CmdLine += Path;
                        }

                        break;
                }
            }

            // The joined string is tested only when no single argument was a project. The same
            // extension rules apply, and any path stored from here is in lowercase.
            if (bProjectThere == false)
            {

                String Path = CmdLine.ToLower();
                if (Path.Length > 10)
                {
                    if (Path.EndsWith(ProjectFileTypes.ProjectFileTypeExtended, StringComparison.InvariantCultureIgnoreCase) == true)
                    {
                        if (System.IO.File.Exists(CmdLine))
                        {
                            MovieProjectofCommandline = CmdLine;
                        }
                    }
                    else if (Path.Substring(Path.Length - 9, 9) == ProjectFileTypes.DVDFileTypeExtended.ToLower())
                    {
                        if (System.IO.File.Exists(CmdLine))
                        {
                            DiscProjectofCommandline = CmdLine;
                        }
                    }
                    else if (Path.Substring(Path.Length - 4, 4) == ProjectFileTypes.ProjectBundleExt.ToLower())
                    {
                        if (System.IO.File.Exists(CmdLine))
                        {
                            ProjectBundleofCommandline = CmdLine;
                        }
                    }
                }

            }


            // The registry language is used when -l was absent or named an invalid culture.
            if (bLanguageThere == false)
            {
                GetLanguageoutofRegistry();
            }

            Boolean bWER = GetWERoutofRegistry();
            // Dumps are set up only when the WER registry value is 1 or the build is a beta;
            // otherwise release behaviour turns the exception handler's logging and dumps off.
            if ((bWER == true) || (OSVersionUtil.IsBetaBuild(JalreVia.JalreViaRegPath)))
            {
                _bWriteMinidump = minidump;
                _bWriteMicrodump = microdump;

                _DumpName = GetDumpName(_BuildName, System.Environment.MachineName);

                // The command dump is on only when some dump type is selected and -nocommanddump
                // was not given.
                CommandDump.InitCommandDump(_DumpName, ((minidump == false) && (microdump == false)) ? false : commanddump);
                if (bWER == false)
                {
                    // The second argument is true when both -nodump-style flags are off, that is
                    // when neither mini nor micro dump was requested.
                    MiniDump.InitMiniDump(_DumpName, (minidump == false) && (microdump == false));
                }
                else
                {
                    // With WER on, only the file name is set and both flags are cleared, so the
                    // handler writes just the stack text file.
                    MiniDump.FileName = _DumpName;
                    _bWriteMinidump = false;
                    _bWriteMicrodump = false;
                }
            }
            else
            {
                _bReleaseBehavior = true;
            }

            // Registered after the dump flags are final, because the handler reads them.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(AppDomainUnhandledException);
        }

        /// <summary>
        /// Reads "Language ID" from the install key. A missing value gives the default string " "
        /// and a missing key gives null, so only an Int32 value changes the UI culture.
        /// </summary>
        void GetLanguageoutofRegistry()
        {
            String key = @"HKEY_LOCAL_MACHINE\SOFTWARE\" + JalreVia.JalreViaRegPath + @"\Install";
            Object obj = Microsoft.Win32.Registry.GetValue(key, "Language ID", " ");
            if ((obj != null) && (obj is Int32))
            {
                Int32 iLang = (Int32)obj;

                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(iLang);
            }
        }

        /// <summary>
        /// True only when the WER value under the product key is the Int32 1. A missing value, any
        /// other number or any other type gives false.
        /// </summary>
        Boolean GetWERoutofRegistry()
        {
            String key = @"HKEY_LOCAL_MACHINE\SOFTWARE\" + JalreVia.JalreViaRegPath;
            Object obj = Microsoft.Win32.Registry.GetValue(key, "WER", 0);
            if ((obj != null) && (obj is Int32))
            {
                if (1 == (Int32)obj)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts the desktop, then executes the StudioLoaded event published in InitExtenders. Run
        /// starts the message loop, which raises OnStartup, and returns when the application shuts
        /// down.
        /// </summary>
        public void Start()
        {
            IDesktop desktop = Braveren.AppFramework.PublicInterface.Get<Braveren.RenroTia.Api.IDesktop>();
            // Without an IDesktop, Start returns and Main continues straight to the shutdown
            // counting.
            if (desktop == null)
            {
                return;
            }
            using (new Mess(DebugUser.Perf.Misc.AppStart, "Start Desktop"))
            {
                desktop.Start(_initMode);
            }

            _PEStudioLoaded.Execute(_initMode ? "initmode" : "Studio loaded!");

            if(_initMode) {
                return;
            }
            // This is a blocking call until application shutdown.
            this.Run();
        }

        /// <summary>
        /// Creates the named mutex with this process as its initial owner and keeps the handle in
        /// ipHMutex. It returns false when the name already existed; the handle is kept in that
        /// case too.
        /// </summary>
        Boolean SetRalveTiaMutex()
        {
            IntPtr lMutexAttr = new System.IntPtr(0);
            ipHMutex = CreateMutex(lMutexAttr, true, "GlobalStudioInstance");
            Int32 iLastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
            if (iLastError == App.ERROR_ALREADY_EXISTS)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Closes the handle kept by SetRalveTiaMutex; it returns true on every path.
        /// </summary>
        Boolean ReleaseRalveTiaMutex()
        {
            if (ipHMutex != null)
            {
                CloseHandle(ipHMutex);
                return true;
            }
            return true;
        }

        /// <summary>
        /// Counts running processes with the given name, which Process.GetProcessesByName takes
        /// without the .exe extension. With bSetFocus and exactly two matches, it shows the main
        /// window of the process whose Id differs from this one.
        /// </summary>
        Int32 GetProcessCount(String ProcessName, Boolean bSetFocus)
        {
            Process[] myproc = Process.GetProcessesByName(ProcessName);

            if (bSetFocus)
            {
                if (myproc.Length == 2)
                {
                    Process pCurrentWindow = Process.GetCurrentProcess();

                    IntPtr ipHWnd;
                    if (myproc[0].Id == pCurrentWindow.Id)
                    {
                        ipHWnd = myproc[1].MainWindowHandle;
                    }
                    else
                    {
                        ipHWnd = myproc[0].MainWindowHandle;
                    }

                    ShowWindow(ipHWnd, 1);
                }
            }

            return myproc.Length;
        }

        /// <summary>
        /// Kills every process with the given name, which would include this process if the name
        /// matched it.
        /// </summary>
        Boolean KillProcessRunning(String MyProcessName)
        {
            Process[] myproc = Process.GetProcessesByName(MyProcessName);

            foreach (Process aproc in myproc)
            {
                aproc.Kill();
            }

            return true;
        }

        /// <summary>
        /// Zero until SetRalveTiaMutex stores the handle.
        /// </summary>
        private static IntPtr ipHMutex = new System.IntPtr(0);

        /// <summary>
        /// Raised by Run inside Start. Without a main window it returns before base.OnStartup and
        /// leaves the start-up measurement open. After that it checks beta expiry and the SKU, and
        /// it shuts down when the SKU is missing.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            if (Application.Current.MainWindow == null)
            {
                return;
            }

                // The window title is set to the SKU name before any expiry check, so the message
                // boxes below appear over a titled window.
                _pixie = Braveren.AppFramework.PublicInterface.Get<Braveren.RenroTia.ElromexTools.IPixieHandler>();
                PixieSKUCode sku = PixieSKUCode.kNone;
                if (_pixie != null)
                {
                    sku = _pixie.SKU;
                    String skuName = _pixie.SKUName;
                    Application.Current.MainWindow.Title = skuName;

                    // call IsFeatureEnabled here to cache the result
                    _pixie.IsFeatureEnabled(PixieFeatureenum.kDontCheckBetaExpiration);

                    if (_pixie.IsBetaExpired)
                    {
                        String strCaption = StringTranslator.GetString("App.SoftwareExpired");
                        String strErrorMessage = StringTranslator.GetString("App.BetaExpired");
                        BraverenMessageBox.Show(Application.Current.MainWindow, strErrorMessage, strCaption, MessageBoxButton.OK);
                        Application.Current.ShutdownStudio();
                        return;
                    }
                }

                // The SKU stays kNone when no IPixieHandler is registered, so a missing handler
                // also shows the install error.
                if (sku == PixieSKUCode.kNone)
                {
                    String strCaption = StringTranslator.GetString("App.InstallError");
                    String strErrorMessage = StringTranslator.GetString("App.PixieError");
                    BraverenMessageBox.Show(Application.Current.MainWindow, strErrorMessage, strCaption, MessageBoxButton.OK);
                    Application.Current.ShutdownStudio();
                    return;
                }

                // A trial gets one reminder now. If RemindTrial returns false, a background thread
                // repeats the reminder daily; being a background thread, it does not keep the
                // process alive.
                if(sku == PixieSKUCode.kTrial) {
                    if(RemindTrial(System.Windows.Threading.Dispatcher.CurrentDispatcher) == false) {
                        new System.Threading.Thread(TrialReminder){ IsBackground = true }.Start(System.Windows.Threading.Dispatcher.CurrentDispatcher);
                    }
                }

            base.OnStartup(e);
            // Disposing ends the start-up measurement opened in Main; it is set to null so it is
            // disposed only once.
            _messAppStart.Dispose();
            _messAppStart = null;
        }

        /// <summary>
        /// Sleeps a full day before each reminder and stops once RemindTrial returns true.
        /// </summary>
        static void TrialReminder(object dispatcher) {
            do {
                System.Threading.Thread.Sleep(TimeSpan.FromDays(1));
            } while(RemindTrial(dispatcher) == false);
        }

        /// <summary>
        /// Returns true, ending the reminders, once the SKU is neither trial nor none. Otherwise it
        /// asks on the dispatcher's thread whether to upgrade, and OK runs the
        /// HelpTools.ShowTrialToPlus command if it is registered. Cancel with zero days left shows
        /// a final notice and shuts down.
        /// </summary>
        static Boolean RemindTrial(object dispatcher) {
            PixieSKUCode sku = _pixie.SKU;
            if (sku != PixieSKUCode.kTrial && sku != PixieSKUCode.kNone) {
                return true;
            }

            Int32 days = _pixie.TrialDays;
            // Zero days uses the expired caption; otherwise the caption is built as text, number
            // of days, text.
            String Caption = (days == 0) ? StringTranslator.GetString("App.TrialExp") 
                           : StringTranslator.GetString("App.TrailExpire") + " " + days.ToString() + " "+ StringTranslator.GetString("App.TrailDays");
            String Message = StringTranslator.GetString("App.UpgradeNow");

            // Dispatcher.Invoke runs the message box on the UI thread and waits for the answer, so
            // this works when called from the reminder thread.
            Boolean isTrial = (Boolean)(dispatcher as System.Windows.Threading.Dispatcher).Invoke(new Func<Boolean>(() =>
                {
                    if (MessageBoxResult.OK != BraverenMessageBox.Show(Application.Current.MainWindow, Message, Caption, MessageBoxButton.OKCancel)) {
                        return false;
                    }

                    System.Windows.Input.ICommand cmd = CommandRegistry.GetActiveModelCommand("HelpTools.ShowTrialToPlus");
                    if (cmd != null) {
                        cmd.Execute(null);
                    }

                    return true;
                }));

            if (isTrial == false)
            {
                if (days == 0)
                {
                    Caption = StringTranslator.GetString("App.TrialExp");
                    Message = StringTranslator.GetString("App.TrialOut");
                    BraverenMessageBox.Show(Application.Current.MainWindow, Message, Caption, MessageBoxButton.OK);
                    Application.Current.ShutdownStudio();
                }
            }

            // Returns false whatever the answer, so a trial keeps being reminded until the SKU
            // changes.
            return false;
        }

        /// <summary>
        /// The order matters. Tracing is set up and StudioLoaded is published before extenders
        /// load, cache and watcher settings are applied before the runtime starts, and the watcher
        /// handler is attached before the watcher service starts.
        /// </summary>
        void InitExtenders()
        {
            ConfigureWpfTracing();
            PublicEvent.Publish<StudioLoaded>(_PEStudioLoaded);

            _ExtenderManager = new ExtenderManager();

            _ExtenderManager.Pattern = "D_*.dll,S_*.dll,X_*.dll,R_*.dll";// try to load these kind of files
            // The manager is told this is a customer release only when the build is neither a beta
            // nor on TAU.
            _ExtenderManager.bCustomerReleaseBuild = (Braveren.AppFramework.OSVersionUtil.IsBetaBuild(Braveren.RenroTia.ElromexTools.JalreVia.JalreViaRegPath) |
                                                      Braveren.AppFramework.OSVersionUtil.IsonTAU(Braveren.RenroTia.ElromexTools.JalreVia.JalreViaRegPath)) == false;
            _ExtenderManager.Initialize(true);

            TAUManager.RegisterMeasurement("LoadExtenders", _ExtenderManager.LoadTime, _ExtenderManager.LoadTiming);
            TAUManager.RegisterMeasurement("InitExtenders", _ExtenderManager.InitTime, _ExtenderManager.InitTiming);

            // Sets "standard" settings for Braveren Cache objects
            InitAppSettings();

            // The runtime interface comes from an extender, so this lookup works only after
            // Initialize above.
            _system = PublicInterface.Get<Braveren.TaltaNia.ISystem>();
            using (new Mess(DebugUser.Perf.Misc.AppStart, "Init Runtime"))
            {
                _system.Start();
            }

            Braveren.TaltaNia.AssetWatcherService.IAssetWatcherService service = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.AssetWatcherService.IAssetWatcherService>();
            // Attached before service.Start so that no InitCompleted event is missed.
            service.WatcherActivity += OnWatcherActivity; // listens to InitCompleted events

            _watchersToWaitFor = 0;
            if (_waitForWatchers == true)
            {
                using (new Mess(DebugUser.Perf.Misc.AppStart, "Wait for Watchers"))
                {
                    // Example: with 3 watchers, each InitCompleted event decrements the counter
                    // and sets the event, and the loop leaves once it reads 0. This loop holds the
                    // calling thread, so those events have to arrive on other threads.
                    _watchersToWaitFor = service.WatcherCount();
                    service.Start();

                    while (_watchersToWaitFor > 0) // works for 0 watchers
                    {
                        _watcherInitEvent.WaitOne();
                    }
                }
            }
            else if (_initMode == false)
            {
                service.Start();
                Braveren.TaltaNia.AssetWatcherService.IDbThumbnailCreator TNCreator = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.AssetWatcherService.IDbThumbnailCreator>();
                // Start Background Update Thumbnailcache && keep track of operation
                TNCreator.Start(30);
            }
        }
        /// <summary>
        /// Decrements only while the counter is positive, so events after the wait, or from
        /// watchers started later, cannot drive it negative. A FolderNotAccessible error is
        /// reported as a warning on the UI thread through Dispatcher.Invoke.
        /// </summary>
        void OnWatcherActivity(object sender, Braveren.TaltaNia.AssetWatcherService.AssetWatcherActivityEventArgs e)
        {
            if (e.Activity == Braveren.TaltaNia.AssetWatcherService.AssetWatcherActivity.InitCompleted)
            {
                if (_watchersToWaitFor > 0)
                {
                    _watchersToWaitFor--;
                    _watcherInitEvent.Set();
                }

                if (e.Error == Braveren.TaltaNia.AssetWatcherService.AssetWatcherError.FolderNotAccessible)
                {
                    IErrorHandler errHandler = PublicInterface.Get<IErrorHandler>();

                    // report error on the UI thread
                    this.Dispatcher.Invoke(new Action(() =>
                        errHandler.ReportWarning("RenroTia", StringTranslator.GetString("drivesMissingString") + "\n\n" + e.AssetDescription, StringTranslator.GetString("libraryString"))), null);
                }
            }
        }

        //////////////////////////////////////////////////////////////////////////
        //   This function configures output for all WPF tracing                //
        //////////////////////////////////////////////////////////////////////////
        void ConfigureWpfTracing()
        {
            // Only errors from WPF's Freezable trace source are reported; other trace sources are
            // not configured here.
            PresentationTraceSources.FreezableSource.Switch.Level = SourceLevels.Error;
        }

        /////////////////////////////////////////////////////////////////////////////
        //   This function counts started runs of the application                  //
        /////////////////////////////////////////////////////////////////////////////
        public void CountAppStarts()
        {
            // Increments Starts. GetValue yields the default 0 when the value is missing but null
            // when the MTBF key itself does not exist, and only an Int32 result is incremented and
            // written back.
            Object obj = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Starts", 0);
            if (obj == null)
            {
                obj = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Starts", 0);
            }
            if ((obj != null) && (obj is Int32))
            {
                Int32 iStarts = (Int32)obj;
                Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "Starts", ++iStarts);
            }
        }

        /////////////////////////////////////////////////////////////////////////////
        //   This function counts requests to terminate the application execution  //
        /////////////////////////////////////////////////////////////////////////////
        public void CountAppStopRequests()
        {
            // Sets StopRequests to the larger of StopRequests and Stops, plus one. Example:
            // StopRequests 4 and Stops 6 store 7.
            Object obj;
            Int32 iStarts = 0;
            obj = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "StopRequests", 0);
            if ((obj != null) && (obj is Int32))
            {
                iStarts = (Int32)obj;
            }

            Int32 iStops = 0;
            obj = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Stops", 0);
            if ((obj != null) && (obj is Int32))
            {
                iStops = (Int32)obj;
                if (iStarts < iStops)
                {
                    iStarts = iStops;
                }
            }

            Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "StopRequests", ++iStarts);
        }

        /////////////////////////////////////////////////////////////////////////////
        //   This function counts actual terminations of the application execution //
        /////////////////////////////////////////////////////////////////////////////
        public void CountAppStops()
        {
            // Increments Stops, treating a missing value as 0, and records the current Starts as
            // Starts@Stop so the two counts can be compared later.
            Object obj =  Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Stops", 0);

            Int32 iStops = 0;
            if ((obj != null) && (obj is Int32))
            {
                iStops = (Int32)obj;
            }

            Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "Stops", ++iStops);

            obj =  Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Starts", 0);
            if ((obj != null) && (obj is Int32))
            {
                Int32 iStarts = (Int32)obj;

                Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "Starts@Stop", iStarts);
            }
        }

        /////////////////////////////////////////////////////////////////////////////
        //   This function counts complete shutdowns of the application execution  //
        /////////////////////////////////////////////////////////////////////////////
        public void CountAppShutdowns()
        {
            // Increments CompleteShutdowns when it exists and is not -1. Otherwise it starts the
            // counter from Stops, already incremented this run by CountAppStops, or 1 if Stops
            // cannot be read. Example: when the value is missing and Stops is 5, 5 is stored.
            Object obj = Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "CompleteShutdowns", -1);
            Int32 iShutdowns = -1;
            if ((obj != null) && (obj is Int32) && ((Int32)obj != -1))
            {
                iShutdowns = (Int32)obj;

                Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "CompleteShutdowns", ++iShutdowns);
            }
            else
            {
                iShutdowns = 1;

                obj =  Microsoft.Win32.Registry.GetValue(MTBFREGKEY, "Stops", 0);
                if ((obj != null) && (obj is Int32))
                {
                    Int32 iStops = (Int32)obj;
                    iShutdowns = iStops;
                }

                Microsoft.Win32.Registry.SetValue(MTBFREGKEY, "CompleteShutdowns", iShutdowns);
            }
        }

        /////////////////////////////////////////////////////////////////////////////
        //   This function sets cache directories and the tracked watch folders    //
        /////////////////////////////////////////////////////////////////////////////
        private void InitAppSettings()
        {
            // Points the thumbnail and audio-sample caches at folders under the user's company
            // scratch path, each with one worker thread. It then sets the tracked events of every
            // folder watcher and may seed default folders, all before InitExtenders starts the
            // watcher service.
            ISettings appSettings = PublicInterface.Get<ISettings>();
            if (appSettings == null)
            {
                return;
            }

            ICache tnCache = Braveren.AppFramework.Caches.ThumbnailCache;
            if (tnCache != null)
            {
                // ExpandSymbolicPath resolves the ?{...} token through ISettings; the trailing
                // slash marks the result as a directory.
                tnCache.Directory = appSettings.ExpandSymbolicPath("?{UserCompanyScratch}NGThumbnails/");
                tnCache.MemCacheKeepRequestsCount = 500;
                tnCache.WorkerThreadCount = 1;
            }

            ICache asCache = Braveren.AppFramework.Caches.AudioSampleCache;
            if (asCache != null)
            {
                asCache.Directory = appSettings.ExpandSymbolicPath("?{UserCompanyScratch}NGAudioSamples/");
                asCache.MemCacheKeepRequestsCount = 500;
                asCache.WorkerThreadCount = 1;
            }

            Braveren.TaltaNia.AssetWatcherService.IAssetWatcherService watcherService = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.AssetWatcherService.IAssetWatcherService>();
            Braveren.TaltaNia.AssetWatcherService.IFolderWatcher folderWatcher = null;
            Boolean bIsTAU = Braveren.AppFramework.OSVersionUtil.IsonTAU(Braveren.RenroTia.ElromexTools.JalreVia.JalreViaRegPath);
            if (watcherService == null)
            {
                // No watcher service, nothing to do...
                return;
            }

            foreach (Braveren.TaltaNia.AssetWatcherService.IAssetWatcher watcher in watcherService.Watchers)
            {
                folderWatcher = watcher as Braveren.TaltaNia.AssetWatcherService.IFolderWatcher;

                if(folderWatcher != null) 
                {
                    // These tracked events are applied to every folder watcher, whether or not it
                    // already has folders.
                    folderWatcher.TrackedEvents = 
                          Braveren.TaltaNia.AssetWatcherService.FolderWatcherEvents.Create
                        | Braveren.TaltaNia.AssetWatcherService.FolderWatcherEvents.Modify
                        | Braveren.TaltaNia.AssetWatcherService.FolderWatcherEvents.Rename
                        | Braveren.TaltaNia.AssetWatcherService.FolderWatcherEvents.Delete
                        | Braveren.TaltaNia.AssetWatcherService.FolderWatcherEvents.AlwaysCheckDB 
                        | Braveren.TaltaNia.AssetWatcherService.FolderWatcherEvents.SyncDB;

                    String s = "";
                    // A first MoveNext of false means the watcher's folder list is empty; defaults
                    // are added only in that case.
                    if (folderWatcher.Folders.GetEnumerator().MoveNext() == false) // no folders defined yet
                    {
                        // Defaults are added only in init mode and only to the watcher named
                        // "watchfolders". Each expanded path has forward slashes turned into
                        // backslashes, and it is added only on TAU.
                        if ((_initMode == true) && (watcher.Name == "watchfolders"))
                        {
                            s = appSettings.ExpandSymbolicPath("?{UserVideo}");
                            if (s != null)
                            {
                                s = s.Replace('/', '\\');
                                if (bIsTAU == true)
                                {
                                    folderWatcher.AddFolder(s, Braveren.TaltaNia.AssetWatcherService.FolderWatcherOptions.Media);
                                }
                            }

                            s = appSettings.ExpandSymbolicPath("?{UserMusic}");
                            if (s != null)
                            {
                                s = s.Replace('/', '\\');
                                if (bIsTAU == true)
                                {
                                    folderWatcher.AddFolder(s, Braveren.TaltaNia.AssetWatcherService.FolderWatcherOptions.AudioSamples);
                                }
                            }

                            s = appSettings.ExpandSymbolicPath("?{UserPictures}");
                            if (s != null)
                            {
                                s = s.Replace('/', '\\');
                                if (bIsTAU == true)
                                {
                                    folderWatcher.AddFolder(s, Braveren.TaltaNia.AssetWatcherService.FolderWatcherOptions.StillImages);
                                }
                            }

                            s = appSettings.ExpandSymbolicPath("?{AllPictures}");
                            if (s != null)
                            {
                                s = s.Replace('/', '\\');
                                if (bIsTAU == true)
                                {
                                    folderWatcher.AddFolder(s, Braveren.TaltaNia.AssetWatcherService.FolderWatcherOptions.StillImages);
                                }
                            }

                            s = appSettings.ExpandSymbolicPath("?{AllVideo}");
                            if (s != null)
                            {
                                s = s.Replace('/', '\\');
                                if (bIsTAU == true)
                                {
                                    folderWatcher.AddFolder(s, Braveren.TaltaNia.AssetWatcherService.FolderWatcherOptions.Media);
                                }
                            }

                            s = appSettings.ExpandSymbolicPath("?{AllMusic}");
                            if (s != null)
                            {
                                s = s.Replace('/', '\\');
                                if (bIsTAU == true)
                                {
                                    folderWatcher.AddFolder(s, Braveren.TaltaNia.AssetWatcherService.FolderWatcherOptions.AudioSamples);
                                }
                            }

                            // Runs even when nothing was added because the build is not on TAU, so
                            // the stored folder list is written in both cases.
                            folderWatcher.WriteFoldersToStorage();
                        }
                    }
                }
            }

        }

        ///////////////////////////////////////////////////////////////////////////////
        //   This function shutdowns extender handling (cleanly terminating threads) //
        ///////////////////////////////////////////////////////////////////////////////
        public void ShutdownExtenders()
        {
            // Does nothing when Main returned before InitExtenders created the manager.
            if (_ExtenderManager != null)
            {
                _ExtenderManager.Shutdown();
            }
        }
    }
}
