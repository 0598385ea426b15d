/*
 * Provides the static command set behind a developer tools menu, covering cache and database
 * cleanup, watcher restart, garbage collection, simulated and screen-capture imports, native
 * object tracing, cloud server switching and on-screen focus frames. The static constructor builds
 * every ModelCommand once, pairing each execute method with a can-execute method where one exists.
 * Most commands look up their service through PublicInterface.Get at the moment they run, so
 * availability is decided per call. Shared static state links some methods: the tooltip counters,
 * the lazily cached command registry and sequence, the native-watch flag, and three adorner/layer
 * pairs that the focus handlers keep moving as keyboard focus changes.
 */
using System;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using System.Windows;
using System.Windows.Controls;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.TaltaNia.AssetWatcherService;
using SYTALOR;
using Braveren.AppFramework.WPF.Skins;
using System.IO;
using SysDiag = System.Diagnostics;
using Braveren.ULServices;
using System.Windows.Media.Animation;
using System.Windows.Input;

using System.Windows.Documents;

namespace Braveren.RenroTia.DevTools
{
    /// <summary>
    /// Everything here is static, so all bindings to these commands share one set of counters,
    /// cached services and adorners.
    /// </summary>
    public class DevToolsCommands : DependencyObject
    {
        /// <summary>
        /// Each VMMap execution stores its new window here, replacing the earlier reference; this
        /// code does not close earlier windows.
        /// </summary>
        static Braveren.AppFramework.WPF.VMMapWindow _wnd;

        public static ModelCommand DeleteThumbnails => _deleteThumbnailsCmd;
        public static ModelCommand RemoveTooltips => _removeTooltipsCmd;
        public static ModelCommand ShowLnk4Tooltips { get; private set; }
        public static ModelCommand ShowVMMap => _VMMapCmd;
        public static ModelCommand PurgeOfflineDbItems => _purgeOfflineDbItemsCmd;
        public static ModelCommand ClearDatabase => _clearDatabaseCmd;
        public static ModelCommand RestartWatchers => _restartWatchersCmd;
        public static ModelCommand TriggerGc => _triggerGcCmd;
        public static ModelCommand ShowUiThreadInfoWindow => _showUiThreadInfoWindowCmd;
        public static ModelCommand SimImport => _simImportCmd;
        public static ModelCommand DumpNative => _dumpNativeCmd;
        public static ModelCommand ToggleWatchNative => _toggleWatchNativeCmd;
        public static ModelCommand ShowBarTool => _showBarToolCmd;
        public static ModelCommand ShowBarToolNoActions => _showBarToolNoActionsCmd;
        public static ModelCommand ShowSkinTestControl => _showSkinTestControl;
        public static ModelCommand AppMinSize => _appMinSize;
        public static ModelCommand ShowFocus => _showFocus;
        public static ModelCommand RunGALROZATests => _runGALROZATests;
        public static ModelCommand DescribeDevHelpers { get; private set; }

        public static ModelCommand MemDebugTriggerCollect => _MemDebugTriggerCollect;
        public static ModelCommand MemDebugDumpObjects => _MemDebugDumpObjects;
        public static ModelCommand TestErrorHandler { get; private set; }
        public static ModelCommand RunLiveScreenCapturing { get; private set; }
        /// <summary>
        /// IntState mirrors the selected cloud server as an integer, with -1 when no cloud
        /// connector is available.
        /// </summary>
        public static StateModelCommand ChangeCloudServerType { get; private set; }

        /// <summary>
        /// Runs once, before the first access to any member, so every command property is assigned
        /// before a binding can read it.
        /// </summary>
        static DevToolsCommands() 
        {
            _deleteThumbnailsCmd = new ModelCommand(
              DeleteThumbnailsExec, DeleteThumbnailsCanExec);
            _removeTooltipsCmd = new ModelCommand(
              RemoveTooltipsExec, RtCommandCanExec);
            _VMMapCmd = new ModelCommand(VMMapExec, VMMapCommandCanExec);
            _purgeOfflineDbItemsCmd = new ModelCommand(
                PurgeOfflineDbItemsExec, DbCommandCanExec);
            _clearDatabaseCmd = new ModelCommand(
                ClearDatabaseExec, DbCommandCanExec);
            _restartWatchersCmd = new ModelCommand(
                RestartWatchersExec, RestartWatchersCanExec);
            // These commands are constructed without a can-execute delegate.
            _triggerGcCmd = new ModelCommand(
                TriggerGcExec, null);
            _showUiThreadInfoWindowCmd = new ModelCommand(
                ShowUiThreadInfoWindowExec, null);
            _simImportCmd = new ModelCommand(
                SimImportExec, null);
            _dumpNativeCmd = new ModelCommand(
                DumpNativeExec, null);
            _toggleWatchNativeCmd = new ModelCommand(
                ToggleWatchNativeExec, null);
            _showBarToolCmd = new ModelCommand(
                ShowBarToolExec, null);
            _showBarToolNoActionsCmd = new ModelCommand(
                 ShowBarToolNoActionsExec, null);
            _showSkinTestControl = new ModelCommand(
                ShowSkinTestControlExec, null);
            _appMinSize = new ModelCommand(AppMinSizeExec, null);
            _showFocus = new ModelCommand(
                ShowFocusExec, null);
            _runGALROZATests = new ModelCommand(
                RunGALROZATestsExec, RunGALROZATestsCanExec);
            DescribeDevHelpers = new ModelCommand(DescribeDevHelpersExec, null);

            _MemDebugTriggerCollect = new ModelCommand(MemDebugTriggerCollectExec);
            _MemDebugDumpObjects = new ModelCommand(MemDebugDumpObjectsExec);
            TestErrorHandler = new ModelCommand(ErrorHandlerTestExec);
            RunLiveScreenCapturing = new ModelCommand(RunLiveScreenCapturingExec,
                RunLiveScreenCapturingCanExec);

            ShowLnk4Tooltips = new ModelCommand(
              ShowLnk4TooltipsExec);
            // The initial state of -1 is overwritten by the next call, which needs
            // ChangeCloudServerType to be assigned first.
            ChangeCloudServerType = new StateModelCommand(ChangeCloudServerTypeExec, null, -1);
            InitCloudServerTypeCommandState();
        }

        private static ModelCommand _MemDebugTriggerCollect;
        private static ModelCommand _MemDebugDumpObjects;
        /// <summary>
        /// Forwards to the desktop's leak check with an empty string argument; nothing is returned
        /// or shown here.
        /// </summary>
        static void MemDebugTriggerCollectExec(object param)
        {
            var desktop = PublicInterface.Get<IDesktop>();
            desktop.CheckFromMemoryLeaks("");
        }
        static void MemDebugDumpObjectsExec(object param)
        {
            var desktop = PublicInterface.Get<IDesktop>();
            desktop.PrintMemoryLeaks("");
        }
        private static ModelCommand _deleteThumbnailsCmd;
        /// <summary>
        /// Keeps the command disabled while no thumbnail cache exists.
        /// </summary>
        static bool DeleteThumbnailsCanExec(object param)
        {
            return (null != Caches.ThumbnailCache);
        }
        static void DeleteThumbnailsExec(object param)
        {
            // The cache is read before the confirmation dialog, and Clear is called on that
            // instance once the user confirms.
            ICache cache = Caches.ThumbnailCache;
            if (MessageBox.Show(
              "Really delete all thumbnails?",
              "Delete thumbnails", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            cache.Clear();
        }

        private static ModelCommand _removeTooltipsCmd;
        /// <summary>
        /// Shared between RemoveTooltipsExec and the recursive RemoveTooltipsDo; they are reset
        /// before each tree walk, so each log line reports one tree only.
        /// </summary>
        private static int RTRemoveCnt, RTObjCnt;
        static bool RtCommandCanExec(object param) { return true; }

        /// <summary>
        /// Climbs visual parents and returns the first Window ancestor, or the topmost ancestor
        /// when no Window is found. For a canvas inside a grid inside a window the result is the
        /// window; an element with no visual parent is returned as it is.
        /// </summary>
        static DependencyObject GetRootElement(DependencyObject element)
        {
            DependencyObject rt = element, pt;
            while (null != (pt = VisualTreeHelper.GetParent(rt)))
            {
                if (pt is Window)
                {
                    break;
                }
                rt = pt;
            }
            // pt is non-null only when the loop stopped on a Window; otherwise the last element
            // reached is the root.
            return ((null != pt) ? pt : rt);
        }

        /// <summary>
        /// Walks the desktop canvas's tree first, then each nested window's tree, logging found and
        /// removed counts for each walk separately.
        /// </summary>
        static void RemoveTooltipsExec(object param)
        {
            IDesktop desktop = PublicInterface.Get<IDesktop>();

            RTRemoveCnt = 0;
            RTObjCnt = 0;
            RemoveTooltipsDo(GetRootElement(desktop.GetDesktopCanvas()));
            DebugLog.Traceln(0, 0, "Desktop: found {0} objects, removed {1} tool tips",
              RTObjCnt, RTRemoveCnt);

            // GetLength(0) is the array length; each nested window gets fresh counters and its own
            // log line.
            Window[] nWnds = desktop.GetNestedWindows();
            for (int nWndInd = 0; nWndInd < nWnds.GetLength(0); nWndInd++)
            {
                RTRemoveCnt = 0;
                RTObjCnt = 0;
                RemoveTooltipsDo(GetRootElement(nWnds[nWndInd]));
                DebugLog.Traceln(0, 0, "Nested: found {0} objects, removed {1} tool tips",
                  RTObjCnt, RTRemoveCnt);
            }
        }

        /// <summary>
        /// Depth-first recursion over the visual tree, counting every visited node and clearing a
        /// set ToolTip on framework and framework content elements; recursion depth equals the
        /// depth of the tree.
        /// </summary>
        private static void RemoveTooltipsDo(DependencyObject root)
        {
            RTObjCnt++;
            FrameworkElement frameworkElement = root as FrameworkElement;
            if ((null != frameworkElement) && (null != frameworkElement.ToolTip))
            {
                frameworkElement.ToolTip = null;
                RTRemoveCnt++;
            }

            FrameworkContentElement frameworkContentElement = root as FrameworkContentElement;
            if ((null != frameworkContentElement) && (null != frameworkContentElement.ToolTip))
            {
                frameworkContentElement.ToolTip = null;
                RTRemoveCnt++;
            }

            int cnt = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < cnt; i++)
            {
                RemoveTooltipsDo(VisualTreeHelper.GetChild(root, i));
            }
        }
        /// <summary>
        /// Only sets the static debug flag; nothing in this class clears it again.
        /// </summary>
        static void ShowLnk4TooltipsExec(object param)
        {
            LinkedToolTipEx.IsDebug = true;
        }

        private static ModelCommand _VMMapCmd;
        static bool VMMapCommandCanExec(object param)
        {
            return true;
        }
        static void VMMapExec(object param)
        {
            _wnd = new VMMapWindow();
            _wnd.Show();
        }

        private static ModelCommand _purgeOfflineDbItemsCmd;
        private static ModelCommand _clearDatabaseCmd;
        private static ModelCommand _restartWatchersCmd;
        private static ModelCommand _triggerGcCmd;
        private static ModelCommand _showUiThreadInfoWindowCmd;
        private static ModelCommand _simImportCmd;
        private static ModelCommand _dumpNativeCmd;
        private static ModelCommand _toggleWatchNativeCmd;
        private static ModelCommand _showBarToolCmd;
        private static ModelCommand _showBarToolNoActionsCmd;
        private static ModelCommand _showSkinTestControl;
        private static ModelCommand _appMinSize;
        private static ModelCommand _showFocus;
        private static ModelCommand _runGALROZATests;
        /// <summary>
        /// Shared by the purge and clear commands, which are enabled only while an IAssetDbQuery
        /// service is registered.
        /// </summary>
        static bool DbCommandCanExec(object param)
        {
            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            return (null != assetDbQuery);
        }
        /// <summary>
        /// Fetches the registry on first use and keeps it in _cmdReg; a null result is not cached,
        /// so the next access tries again.
        /// </summary>
        private static ICommandRegistry CommandRegistry
        {
            get
            {
                if (null == _cmdReg)
                {
                    _cmdReg = PublicInterface.Get<ICommandRegistry>();
                }
                return _cmdReg;
            }
        }
        /// <summary>
        /// Creates one sequence named "DevToolsCommands" on first use and reuses it; its
        /// notifications are dispatched through the application's Dispatcher, so
        /// Application.Current must exist when this is first read.
        /// </summary>
        private static ICommandSequence CommandSequence
        {
            get
            {
                if (null == _cmdSeq)
                {
                    _cmdSeq = PublicInterface.Get<ICommandSequenceManager>().CreateCommandSequence(
                        "DevToolsCommands", new WPFCommandNotificationDispatcher(System.Windows.Application.Current.Dispatcher));
                }
                return _cmdSeq;
            }
        }
        /// <summary>
        /// Queries matching ids, confirms with their count, removes them all through one command on
        /// the shared sequence, then re-runs the query and reports either success or the number
        /// left. With 5 matches and 2 still present afterwards, the message reads "Could not delete
        /// 2 records".
        /// </summary>
        static void PurgeOfflineDbItemsExec(object param)
        {
            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            // The query is a text expression on the Status field; the value is appended as the
            // element text via uint formatting.
            string sqry = "<SELECT FIELD=\"Status\" CONDITION=\"TST\">" +
                            1u.ToString() + "</SELECT>";
            List<uint> ids = assetDbQuery.Query(sqry);
            if (MessageBox.Show(
              "Really purge " + ids.Count.ToString() + " offline items from database?",
              "Purge offline items", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }

            // One remove command carries every id, so the whole removal goes through a single
            // Execute call.
            IAssetDbRemoveRecordCmd removeCmd = CommandRegistry.CreateCommand<IAssetDbRemoveRecordCmd>();
            foreach (uint id in ids)
            {
                removeCmd.RecordIds.Add(id);
            }
            CommandSequence.Execute(removeCmd);

            // Re-running the same query counts what still matches; any remaining count is reported
            // instead of success.
            ids = assetDbQuery.Query(sqry);
            if (0 == ids.Count)
            {
                MessageBox.Show(
                  "All offline database records deleted.",
                  "Purge offline items", MessageBoxButton.OK);
                return;
            }
            MessageBox.Show(
              "Could not delete " + ids.Count.ToString() +
              " records.\nPlease contact your administrator.",
              "Purge offline items", MessageBoxButton.OK);
        }
        /// <summary>
        /// Asks before doing anything, then removes each record returned by the condition-less
        /// select directly on IAssetDb, one call per id rather than through the command sequence.
        /// </summary>
        static void ClearDatabaseExec(object param)
        {
            if (MessageBox.Show(
              "Really clear database?",
              "Clear database", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
            {
                return;
            }
            IAssetDb assetDb = PublicInterface.Get<IAssetDb>();
            IAssetDbQuery assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
            List<uint> ids = assetDbQuery.Query("<SELECT />");
            foreach (uint id in ids)
            {
                assetDb.RemoveRecord(id);
            }

            // The check repeats the select; a non-zero count produces the failure message with
            // that count.
            ids = assetDbQuery.Query("<SELECT />");
            if (0 == ids.Count)
            {
                MessageBox.Show(
                  "All database records deleted.",
                  "Clear database", MessageBoxButton.OK);
                return;
            }
            MessageBox.Show(
              "Could not delete " + ids.Count.ToString() +
              " records.\nPlease contact your administrator.",
              "Clear database", MessageBoxButton.OK);
        }
        /// <summary>
        /// Enabled only while an asset watcher service is registered.
        /// </summary>
        static bool RestartWatchersCanExec(object param)
        {
            IAssetWatcherService assetWatcherService = PublicInterface.Get<IAssetWatcherService>();
            return (null != assetWatcherService);
        }
        /// <summary>
        /// Start follows Stop so the service restarts with the MountAndSettingsChanged startup
        /// mode.
        /// </summary>
        static void RestartWatchersExec(object param)
        {
            IAssetWatcherService assetWatcherService = PublicInterface.Get<IAssetWatcherService>();
            assetWatcherService.Stop();
            assetWatcherService.Start(AssetWatcherStartupMode.MountAndSettingsChanged);
        }

        /// <summary>
        /// Enabled only while an ITauLauncher service is registered.
        /// </summary>
        static bool RunGALROZATestsCanExec(object param)
        {
            ITauLauncher tauLauncher = PublicInterface.Get<ITauLauncher>();
            return (null != tauLauncher);
        }

        /// <summary>
        /// Shows a TestViewer with a fresh TestViewerModel in a modal window owned by and centered
        /// on the main window; ShowDialog blocks until that window closes.
        /// </summary>
        static void RunGALROZATestsExec(object param)
        {
            var w = new System.Windows.Window();
            var tv = new TestViewer();
            w.Content = tv;
            tv.DataContext = new TestViewerModel();
            w.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner;
            w.Owner = System.Windows.Application.Current.MainWindow;
            w.ShowInTaskbar = false;
            w.ShowDialog();
        }
        /// <summary>
        /// Three collect-and-wait rounds let objects released by finalizers in one round be
        /// reclaimed in the next; the message box appears only after all rounds finish.
        /// </summary>
        static void TriggerGcExec(object param)
        {
            for (int i = 0; i < 3; ++i)
            {
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();
            }
            MessageBox.Show("Done", "Garbage Collection",MessageBoxButton.OK);
        }
        /// <summary>
        /// Starts a background STA thread and hands it the calling thread's Dispatcher, so the
        /// observer window runs its own message loop while watching this thread; being a background
        /// thread, it does not keep the process alive.
        /// </summary>
        static void ShowUiThreadInfoWindowExec(object param)
        {
            Thread t = new Thread(new ParameterizedThreadStart(ThreadStartingPoint));
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start(Dispatcher.CurrentDispatcher);
        }
        /// <summary>
        /// The window is created on the new thread, and Dispatcher.Run starts that thread's message
        /// loop, blocking until its dispatcher shuts down; without it the window would receive no
        /// messages.
        /// </summary>
        static void ThreadStartingPoint(object threadParam)
        {
            UiThreadObserverWindow window = new UiThreadObserverWindow(threadParam as Dispatcher);
            window.Show();
            Dispatcher.Run();
        }
        /// <summary>
        /// Runs the scripted import on a separate background STA thread, so the sleeps in the
        /// script do not block the caller.
        /// </summary>
        static void SimImportExec(object param)
        {
            Thread t = new Thread(new ThreadStart(SimImportThreadEntryPoint));
            t.IsBackground = true;
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
        }
        /// <summary>
        /// Drives the import service through a fixed two-file job: BeginJob, then for each file
        /// PrepareFileImport, progress reports and ImportFile, and finally EndJob. The file sizes
        /// 150 and 50 add up to the announced 200 bytes.
        /// </summary>
        static void SimImportThreadEntryPoint()
        {
            MediaImportJobSummary summary = new MediaImportJobSummary();
            summary.TotalByteCount = 200;
            summary.TotalFileCount = 2;

            IMediaImportAccess access = PublicInterface.Get<IMediaImportAccess>();
            access.BeginJob(summary);

            Thread.Sleep(500);
            MediaImportFileMetaData singleFileMetaData = new MediaImportFileMetaData();
            singleFileMetaData.FileSize = 150;
            access.PrepareFileImport("c:\\temp\\foobar.jpg", singleFileMetaData);

            Thread.Sleep(500);
            // Reports 0, 5, ... 150, which is 31 calls about 200 ms apart, roughly six seconds.
            for (int i = 0; i <= 150; i += 5)
            {
                access.ReportProgress(i);
                Thread.Sleep(200);
            }
            // A MediaImportException is swallowed so the script still moves on to the second file
            // and to EndJob.
            try
            {
                access.ImportFile(new MediaImportFilePostMetaData());
            }
            catch (MediaImportException)
            {

            }

            Thread.Sleep(500);
            singleFileMetaData = new MediaImportFileMetaData();
            singleFileMetaData.FileSize = 50;
            access.PrepareFileImport("c:\\temp\\greatpicture.jpg", singleFileMetaData);

            Thread.Sleep(500);
            // Steps by 3, so 17 reports are sent and the last value is 48.
            for (int i = 0; i <= 50; i += 3)
            {
                access.ReportProgress(i);
                Thread.Sleep(150);
            }
            // Swallowed for the same reason, so EndJob is still reached.
            try
            {
                access.ImportFile(new MediaImportFilePostMetaData());
            }
            catch (MediaImportException)
            {

            }

            Thread.Sleep(500);
            access.EndJob(false, null, false);
        }

        /// <summary>
        /// Adds a new sample bar tool with its flag set to true on each call; nothing here removes
        /// earlier ones.
        /// </summary>
        static void ShowBarToolExec(object param)
        {
            SampleLibraryBarTool SLBarTool = new SampleLibraryBarTool("Sample Tool", true);
            IRichLibraryModel Model = PublicInterface.Get<IRichLibraryModel>();
            Model.AddBarTool(SLBarTool);
        }

        /// <summary>
        /// Same as the bar tool command but adds two tools with the flag set to false.
        /// </summary>
        static void ShowBarToolNoActionsExec(object param)
        {
            SampleLibraryBarTool SLBarTool = new SampleLibraryBarTool("Sample Tool 1", false);
            SampleLibraryBarTool SLBarTool2 = new SampleLibraryBarTool("Sample Tool 2", false);
            IRichLibraryModel Model = PublicInterface.Get<IRichLibraryModel>();
            Model.AddBarTool(SLBarTool);
            Model.AddBarTool(SLBarTool2);
        }

        /// <summary>
        /// Public so the state can be re-synchronised from outside; reads the connector's current
        /// ConnectionServer as an integer, or leaves -1 when there is no connector.
        /// </summary>
        public static void InitCloudServerTypeCommandState()
        {
            int iState = -1;
            var cloud = PublicInterface.Get<IULSCloudConnector>();
            if (cloud != null)
            {
                iState = (int)cloud.ConnectionServer;
            }
            ChangeCloudServerType.IntState = iState;
        }

        /// <summary>
        /// The parameter must be a string holding an integer: "2" sets server 2 on the connector,
        /// stores it under CloudManager/Server and sets the state to 2. A null, non-string or
        /// non-numeric parameter, or a missing connector, changes nothing. If settings are missing,
        /// the connector is switched but the value is neither stored nor reflected in the state.
        /// </summary>
        static void ChangeCloudServerTypeExec(object Param)
        {
            string server = Param as string;
            if (server == null)
                return;

            var cloud = PublicInterface.Get<IULSCloudConnector>();
            if (cloud == null)
                return;

            int newServer = -1;
            if (!Int32.TryParse(server, out newServer))
                return;

            cloud.ConnectionServer = (BraverenWebServiceServer)newServer;
            var settings = PublicInterface.Get<AppFramework.ISettings>();
            if (settings == null)
                return;
            // Stores the value read back from the connector after the assignment.
            settings.WriteSettingInt("CloudManager", "Server", (int)cloud.ConnectionServer);
            ChangeCloudServerType.IntState = newServer;
        }
        /// <summary>
        /// Logs each unfinalized native object between a header line and a trailer line; when the
        /// debug service is missing nothing is logged.
        /// </summary>
        static void DumpNativeExec(object param)
        {
            IDebugNGEBase debugNGEBase = PublicInterface.Get<IDebugNGEBase>();
            if (null != debugNGEBase)
            {
                string[] nativeObjEntries = debugNGEBase.GetUnfinalizedNativeObjects();
                int i = 0;
                DebugLog.Traceln(0, 0, "NGEBase: Active Native Objects:");
                for (i = 0; i < nativeObjEntries.Length; i++)
                {
                    DebugLog.Traceln(0, 0, nativeObjEntries[i]);
                }
                DebugLog.Traceln(0, 0, "NGEBAse: End ==================");
            }

        }

        /// <summary>
        /// Tracks whether OnObjectCountChanged is subscribed; it is flipped only when the service
        /// exists, so flag and subscription stay in step.
        /// </summary>
        static bool _watching = false;
        static void ToggleWatchNativeExec(object param)
        {
            IDebugNGEBase debugNGEBase = PublicInterface.Get<IDebugNGEBase>();
            if (null != debugNGEBase)
            {
                _watching = !_watching;
                if (_watching)
                {
                    debugNGEBase.ObjectCountChanged += OnObjectCountChanged;
                }
                else
                {
                    debugNGEBase.ObjectCountChanged -= OnObjectCountChanged;
                }
            }
        }
        /// <summary>
        /// Logs one line per change with the class name and its new count.
        /// </summary>
        static void OnObjectCountChanged(object sender, NativeObjectCountChangedEventArgs e)
        {
            DebugLog.Traceln(0, 0, "UPDATE:" + e.ClassName + " -->" + e.Count);
        }
        /// <summary>
        /// Each call flips the skin's test window flag; nothing happens without a skin service.
        /// </summary>
        static void ShowSkinTestControlExec(object param)
        {
            ISkin skin = PublicInterface.Get<ISkin>();
            if (null == skin)
            {
                return;
            }
            skin.ShowTestWindow = !skin.ShowTestWindow;
        }
        /// <summary>
        /// WindowState is set to Normal first so the 1024 by 600 size applies to the restored
        /// window.
        /// </summary>
        static void AppMinSizeExec(object param)
        {
            System.Windows.Application.Current.MainWindow.WindowState = WindowState.Normal;
            System.Windows.Application.Current.MainWindow.Width = 1024;
            System.Windows.Application.Current.MainWindow.Height = 600;
        }
        /// <summary>
        /// Draws a 2-pixel frame inset by _distance plus the adorned element's short type name; it
        /// is not hit-testable, so clicks pass through to the element. FindResource throws if any
        /// of the three Skin02 font resources is missing.
        /// </summary>
        class FrameAdorner : Adorner
        {
            protected Color _color;
            protected double _distance;
            protected Typeface _typeFace;
            private double _fontSize;
            public FrameAdorner(UIElement AdornedElement, Color color, double distance)
                    : base(AdornedElement)
            {
                _color = color;
                _distance = distance;
                IsHitTestVisible = false;
                FontFamily ff = (FontFamily)System.Windows.Application.Current.FindResource("Skin02_Default_FontFamily");
                FontWeight fw = (FontWeight)System.Windows.Application.Current.FindResource("Skin02_Default_FontWeight");
                FontStyle fs = (FontStyle)System.Windows.Application.Current.FindResource("Skin02_Default_FontStyle");
                _typeFace = new Typeface(ff, fs, fw, FontStretches.Medium);
            }
            /// <summary>
            /// Builds a rect at the origin from DesiredSize and insets it on all sides only when
            /// both dimensions exceed twice the distance. At distance 4, 100 by 40 becomes (4, 4,
            /// 92, 32), while 6 by 40 stays unchanged.
            /// </summary>
            protected Rect GetAdornedElementrect()
            {
                var rect = new Rect(AdornedElement.DesiredSize);
                if(rect.Width > 2 * _distance && rect.Height > 2 * _distance)
                    rect = new Rect(rect.Left + _distance, rect.Top + _distance, rect.Width - 2 * _distance, rect.Height - 2 * _distance);
                return rect;
            }
            /// <summary>
            /// The label keeps the text after the last dot, so "System.Windows.Controls.TextBox"
            /// gives "TextBox"; with no dot, LastIndexOf returns -1 and the full name is kept. It
            /// starts 3 + 2 × distance pixels inside the frame, 7 pixels for distance 2.
            /// </summary>
            protected override void OnRender(DrawingContext drawingContext)
            {
                var rc = GetAdornedElementrect();
                var pen = new Pen(new System.Windows.Media.SolidColorBrush(_color), 2);
                drawingContext.DrawRectangle(null, pen, rc);
                String typeName = AdornedElement.GetType().ToString();
                var formattedText = new FormattedText(
                                        typeName.Substring(typeName.LastIndexOf('.') + 1),
                                        System.Globalization.CultureInfo.CurrentCulture,
                                        FlowDirection.LeftToRight,
                                        _typeFace,
                                        8,
                                        pen.Brush);
                var outPoint = rc.TopLeft;
                outPoint.Offset(3 + 2 * _distance, 3 + 2 * _distance);
                drawingContext.DrawText(formattedText, outPoint);
            }
        }
        /// <summary>
        /// Extends the frame with one line per input binding of the adorned element that yields
        /// non-empty text.
        /// </summary>
        class ContextFrameAdorner : FrameAdorner
        {
            public ContextFrameAdorner(UIElement AdornedElement, Color color, double distance)
                : base(AdornedElement, color, distance)
            {
            }
            protected override void OnRender(DrawingContext drawingContext)
            {
                base.OnRender(drawingContext);
                var pen = new Pen(new System.Windows.Media.SolidColorBrush(_color), 2);
                var rc = GetAdornedElementrect();
                var outPoint = rc.TopLeft;
                outPoint.Offset(3 + 2 * _distance, 3 + 2 * _distance);
                // Each line is the gesture text followed by " -> " and the command name; a
                // KeyGesture for S with Control bound to a RoutedCommand named Save gives "Control
                // + S -> Save". A binding with a ModelCommand and no gesture gives " -> " plus its
                // ExecuteName; a binding with neither is skipped.
                foreach (InputBinding binding in AdornedElement.InputBindings)
                {
                    var str = "";
                    if (binding.Gesture != null)
                    {
                        if(binding.Gesture is Braveren.AppFramework.WPF.SingleKeyGesture)
                        {
                            str = binding.Gesture.ToString();
                        }
                        else if (binding.Gesture is KeyGesture)
                        {
                            var kgesture = binding.Gesture as KeyGesture;
                            if (kgesture.Modifiers == ModifierKeys.None)
                                str = String.Format("{0}", kgesture.Key);
                            else
                                str = String.Format("{0} + {1}", kgesture.Modifiers, kgesture.Key);
                        }
                    }
                    if (binding.Command is ModelCommand)
                    {
                        str = str + " -> " + (binding.Command as ModelCommand).ExecuteName;
                    }
                    else if (binding.Command is RoutedCommand)
                    {
                        str = str + " -> " + (binding.Command as RoutedCommand).Name;
                    }
                    if (str != "")
                    {
                        // Moving down 13 pixels before each draw places the first line below the
                        // type label and stacks the rest.
                        outPoint.Offset(0, 13);
                        var formattedText = new FormattedText(
                                                str,
                                                System.Globalization.CultureInfo.CurrentCulture,
                                                FlowDirection.LeftToRight,
                                                _typeFace,
                                                10,
                                                pen.Brush);
                        drawingContext.DrawText(formattedText, outPoint);
                    }
                }
            }
        }

        /// <summary>
        /// Each adorner below is kept with the layer it was added to, so it can later be removed
        /// from that same layer.
        /// </summary>
        private static ICommandSequence _cmdSeq;
        private static ICommandRegistry _cmdReg;
        private static FrameAdorner _logicalFocusAdorner = null;
        private static AdornerLayer _logicalFocusAdornerLayer = null;
        private static FrameAdorner _keyboardFocusAdorner = null;
        private static AdornerLayer _keyboardFocusAdornerLayer = null;
        private static ContextFrameAdorner _contextAdorner = null;
        private static AdornerLayer _contextAdornerLayer = null;
        /// <summary>
        /// The parameter must be a bool. True frames the current keyboard focus three ways and
        /// listens to every processed input; false unsubscribes first and then removes all three
        /// frames.
        /// </summary>
        static void ShowFocusExec(object param)
        {
            if (!(param is bool))
            {
                return;
            }
            if ((bool)param)
            {
                SetContextAdorner(System.Windows.Input.Keyboard.FocusedElement as UIElement);
                SetKeyboardFocusAdorner(System.Windows.Input.Keyboard.FocusedElement as UIElement);
                SetLogicalFocusAdorner(System.Windows.Input.Keyboard.FocusedElement as UIElement);
                InputManager.Current.PostProcessInput += OnInputPostProcess;
            }
            else
            {
                InputManager.Current.PostProcessInput -= OnInputPostProcess;
                SetContextAdorner(null);
                SetKeyboardFocusAdorner(null);
                SetLogicalFocusAdorner(null);
            }
        }

        /// <summary>
        /// Removes the previous context frame, then walks visual parents from ui until one has a
        /// non-empty command context, and frames that ancestor in yellow. No frame is shown when no
        /// ancestor has a context or it has no adorner layer.
        /// </summary>
        private static void SetContextAdorner(UIElement ui)
        {
            if (_contextAdorner != null && _contextAdornerLayer != null)
            {
                _contextAdornerLayer.Remove(_contextAdorner);
            }
            _contextAdorner = null;
            _contextAdornerLayer = null;
            string contextName = "";
            while (ui != null && string.IsNullOrEmpty(contextName))
            {
                contextName = Braveren.AppFramework.WPF.CommandRegistry.GetContext(ui);
                if (string.IsNullOrEmpty(contextName))
                    ui = VisualTreeHelper.GetParent(ui) as UIElement;
            }
            if (ui != null)
            {
                _contextAdornerLayer = AdornerLayer.GetAdornerLayer(ui);
                if (_contextAdornerLayer != null)
                {
                    _contextAdorner = new ContextFrameAdorner(ui, Colors.Yellow, 1);
                    _contextAdornerLayer.Add(_contextAdorner);
                }
            }
        }
        /// <summary>
        /// Detaches the LostKeyboardFocus handler from the old element before removing its frame,
        /// then frames ui in red and subscribes to it, so the next focus loss moves the frame.
        /// </summary>
        private static void SetKeyboardFocusAdorner(UIElement ui)
        {
            if (_keyboardFocusAdorner != null && _keyboardFocusAdornerLayer != null)
            {
                // Unsubscribing here keeps old elements from calling back after their frame is
                // gone.
                _keyboardFocusAdorner.AdornedElement.LostKeyboardFocus -= OnUILostKeyboardFocus;
                _keyboardFocusAdornerLayer.Remove(_keyboardFocusAdorner);
            }
            _keyboardFocusAdorner = null;
            _keyboardFocusAdornerLayer = null;
            if (ui != null)
            {
                _keyboardFocusAdornerLayer = AdornerLayer.GetAdornerLayer(ui);
                if (_keyboardFocusAdornerLayer != null)
                {
                    _keyboardFocusAdorner = new FrameAdorner(ui, Colors.Red, 2);
                    _keyboardFocusAdornerLayer.Add(_keyboardFocusAdorner);
                }
            }
            if (_keyboardFocusAdorner != null && _keyboardFocusAdorner.AdornedElement != null)
            {
                _keyboardFocusAdorner.AdornedElement.LostKeyboardFocus += OnUILostKeyboardFocus;
            }
        }
        /// <summary>
        /// When ui itself lacks focus, the frame goes to the focused element of its focus scope,
        /// and only while keyboard focus is inside that scope. The early returns leave both fields
        /// null and nothing subscribed.
        /// </summary>
        private static void SetLogicalFocusAdorner(UIElement ui)
        {
            if (_logicalFocusAdorner != null && _logicalFocusAdornerLayer != null)
            {
                _logicalFocusAdorner.AdornedElement.LostFocus -= OnUILostFocus;
                _logicalFocusAdornerLayer.Remove(_logicalFocusAdorner);
            }
            _logicalFocusAdorner = null;
            _logicalFocusAdornerLayer = null;
            if (ui != null)
            {
                if (!ui.IsFocused)
                {
                    ui = FocusManager.GetFocusScope(ui) as UIElement;
                    if (ui == null || !ui.IsKeyboardFocusWithin)
                        return;
                    ui = FocusManager.GetFocusedElement(ui) as UIElement;
                    if (ui == null)
                        return;
                }
                _logicalFocusAdornerLayer = AdornerLayer.GetAdornerLayer(ui);
                if (_logicalFocusAdornerLayer != null)
                {
                    _logicalFocusAdorner = new FrameAdorner(ui, Colors.LightGreen, 4);
                    _logicalFocusAdornerLayer.Add(_logicalFocusAdorner);
                }
            }
            if (_logicalFocusAdorner != null && _logicalFocusAdorner.AdornedElement != null)
            {
                _logicalFocusAdorner.AdornedElement.LostFocus += OnUILostFocus;
            }
        }
        /// <summary>
        /// Moves all three frames to the element receiving focus; the keyboard frame goes first,
        /// which also unsubscribes this handler from the sender.
        /// </summary>
        private static void OnUILostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            SetKeyboardFocusAdorner(e.NewFocus as UIElement);
            SetLogicalFocusAdorner(e.NewFocus as UIElement);
            SetContextAdorner(e.NewFocus as UIElement);
        }
        /// <summary>
        /// Logical focus can change without keyboard focus moving, so only the green frame is
        /// recomputed.
        /// </summary>
        private static void OnUILostFocus(object sender, RoutedEventArgs e)
        {
            SetLogicalFocusAdorner(System.Windows.Input.Keyboard.FocusedElement as UIElement);
        }
        /// <summary>
        /// Runs after every processed input and restores all three frames when no keyboard frame
        /// exists while something has focus, for example after focus moved to an element without an
        /// adorner layer.
        /// </summary>
        private static void OnInputPostProcess(object sender, ProcessInputEventArgs e)
        {
            if (_keyboardFocusAdorner == null && System.Windows.Input.Keyboard.FocusedElement != null)
            {
                SetKeyboardFocusAdorner(System.Windows.Input.Keyboard.FocusedElement as UIElement);
                SetLogicalFocusAdorner(System.Windows.Input.Keyboard.FocusedElement as UIElement);
                SetContextAdorner(System.Windows.Input.Keyboard.FocusedElement as UIElement);
            }
        }

        /// <summary>
        /// Fires two modal errors, one with OK/Cancel options, then a warning and an info message
        /// in sequence.
        /// </summary>
        static void ErrorHandlerTestExec(object param)
        {
            var errorHandler = PublicInterface.Get<IErrorHandler>();
            errorHandler.ReportModalError(null, "DevTools", "Sample Modal Error Message", "ErrorHandler test");
            errorHandler.ReportModalError(null, "DevTools", "Sample modal error with options. Do you want to continue?", "ErrorHandler test",
                ErrorModalOptions.OKCancel);
            errorHandler.ReportWarning("DevTools", "Sample warning message", "sample warning");
            errorHandler.ReportInfo("DevTools", "Sample info message", "sample info");
        }

        /// <summary>
        /// Enabled only while the capture tool exists at its fixed path.
        /// </summary>
        static bool RunLiveScreenCapturingCanExec(object param)
        {
            return File.Exists("C:\\Temp\\LSC\\VSSCap.exe");
        }

        /// <summary>
        /// A non-string parameter does nothing. "1" only starts the capture tool and returns. Any
        /// other string starts it, hides the main window, waits on the UI thread until the tool
        /// exits, shows the window again and imports "C:\Temp\LSC\ScreenCapture.wmv".
        /// </summary>
        static void RunLiveScreenCapturingExec(object param)
        {
            if (!(param is string))
            {
                return;
            }
            string toolDir = "C:\\Temp\\LSC\\";
            string outputDir = "C:\\Temp\\LSC\\";
            string fileName = "ScreenCapture";
            string extension = "wmv";
            if (param as string == "1")
            {
                string toolPath = Path.Combine(toolDir, "VSSCap.exe");
                SysDiag.Process.Start(toolPath, string.Format("path={0} filename={1}", outputDir, fileName));
                return;
            }
            string capturePath = Path.Combine(toolDir, "VSSCap.exe");
            string arguments = string.Format("path={0} filename={1}", outputDir, fileName);
            SysDiag.Process process = SysDiag.Process.Start(capturePath, arguments);
            System.Windows.Application.Current.MainWindow.Hide();
            process.WaitForExit();
            System.Windows.Application.Current.MainWindow.Show();
            // Path.Combine gives "C:\Temp\LSC\ScreenCapture", and the format appends ".wmv".
            AddObjectIntoDatabase(string.Format("{0}.{1}", Path.Combine(outputDir, fileName), extension));
        }

        /// <summary>
        /// Returns without a message when the path is empty, the import service is missing or the
        /// file does not exist. Otherwise it runs a one-file job flagged to keep and add to the
        /// latest import collection.
        /// </summary>
        static void AddObjectIntoDatabase(string filepath)
        {
            IMediaImportAccess access = PublicInterface.Get<IMediaImportAccess>();
            if (string.IsNullOrEmpty(filepath) || access == null || !File.Exists(filepath))
            {
                return;
            }
            MediaImportJobSummary summary = new MediaImportJobSummary();
            summary.TotalFileCount = 1;
            summary.KeepLatestImportCollection = true;
            summary.AddToLatestImportCollection = true;
            access.BeginJob(summary);
            access.PrepareFileImport(filepath, null);
            // A MediaImportException is swallowed so EndJob still closes the job that was begun.
            try
            {
                access.ImportFile(null);
            }
            catch (MediaImportException)
            {

            }
            access.EndJob(false, null, false);
        }

        /// <summary>
        /// Only shows a fixed text describing a helper gesture; it changes no state.
        /// </summary>
        static void DescribeDevHelpersExec(object param)
        {
            MessageBox.Show(
              "Ctrl + Alt when opening library context menus: Enable item position tooltip. (Debug only)",
              "Various development helpers", MessageBoxButton.OK);
        }
    }
}
