using Cyrofen.MyDVDApp.Commands;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.Services;
using Cyrofen.MyDVDApp.Utility;
using Cyrofen.MyDVDApp.ViewModels;
using Cyrofen.MyDVDApp.ViewModels.Properties;
using Cyrofen.MyDVDApp.Views;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;

namespace Cyrofen.MyDVDApp
{
    /// <summary>
    /// The MyDVD program and its application controller: every view model reaches it through
    /// Application.Current. The start reads the feature certificate and starts the in-product
    /// messaging, offers the start-up page, then shows the main window on the last work page,
    /// whose view model makes or opens the first project once the window has loaded.
    /// </summary>
    public partial class App : Application, IApplicationController
    {
        private readonly WindowService _WindowService = new WindowService();
        private ViewManager _ViewManager;
        private AppWindowViewModel _AppWindowVM;
        private ViewMode _CurrentWorkPageView;

        /// <summary>
        /// The feature certificate's name of each MyDVDProjectType, in the enum's order.
        /// </summary>
        private static readonly string[] ProjectTypeFeatures = { "dvd-project", "avchd-project", "bd-project", "uhdbd-project" };

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UtilityFunction.InitApplicationFeatueFromConfigurationFile(AppRootPath);
            UtilityFunction.Init_ICPU1(AppRootPath);
            SystemEvents.SessionSwitch += (s, a) => { if (SessionSwitch != null) SessionSwitch(s, a); };
            SystemEvents.PowerModeChanged += (s, a) =>
            {
                if (a.Mode == PowerModes.Suspend)
                    OnSuspending();
                else if (a.Mode == PowerModes.Resume)
                    OnOperationSystemResumed();
            };

            // The start-up page is a dialog of its own; the program ends with the main window.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            _AppWindowVM = new AppWindowViewModel(this);
            _AppWindowVM.NewMyDVDProjectCommand = new DelegateCommand<string>(NewMyDVDProject);
            _AppWindowVM.CanNewMyDVDProjectCommand = true;
            _AppWindowVM.ShowActivateBlurayCommand = UtilityFunction.ShowActivateBlurayMenuItem() && !UtilityFunction.CFAIsBlurActivated();
            _AppWindowVM.PropertyChanged += OnAppWindowPropertyChanged;

            // The start-up page is skipped, as its setting asks, only for a disc type that the
            // feature certificate allows (the page offers no other), and when the command line
            // names the project or transfer to open.
            StartUpWindowViewModel startUpVM = null;
            bool lastTypeAllowed = UtilityFunction.CheckAllowedProjectTypesFromConfiguraionFile()[ProjectTypeFeatures[(int)LastProjectType]];
            if (e.Args.Length == 0 && (ShowProjectSelectionPage || !lastTypeAllowed))
            {
                startUpVM = ShowStartUpPage(false);
                if (startUpVM == null)
                {
                    Shutdown();
                    return;
                }
            }

            _ViewManager = new ViewManager(this);
            MainWindow = new AppWindow(_AppWindowVM);
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            SetAppWindowTitleText();
            SwitchView(LastWorkPageView);
            DVDMakerViewModelBase workVM = (DVDMakerViewModelBase)_ViewManager.GetViewModel(_CurrentWorkPageView);
            if (startUpVM != null)
            {
                // The work page opens the project picked on the page once the window has loaded,
                // or makes a new one under the name the page shows.
                workVM.IsOpenProjectFromCommandLine = !string.IsNullOrEmpty(startUpVM.OpenProjectFromProjectFileName);
                workVM.ProjectFileName = workVM.IsOpenProjectFromCommandLine ? startUpVM.OpenProjectFromProjectFileName : startUpVM.SubWndVM.NewProjectFileFullName;
            }
            else if (e.Args.Length > 0)
                OpenFromCommandLine(workVM, e.Args[0]);
            MainWindow.Show();
        }

        /// <summary>
        /// The first argument is a .MyDVD project or a transfer .xml, as a running program takes
        /// them by WM_COPYDATA: the work page opens the project, or takes the transfer (into the
        /// project it names or a new one), once the window has loaded.
        /// </summary>
        private void OpenFromCommandLine(DVDMakerViewModelBase workVM, string argument)
        {
            if (!File.Exists(argument))
                return;
            string extension = Path.GetExtension(argument);
            if (string.Equals(extension, ".MyDVD", StringComparison.OrdinalIgnoreCase))
            {
                workVM.IsOpenProjectFromCommandLine = true;
                workVM.ProjectFileName = Path.GetFullPath(argument);
            }
            else if (string.Equals(extension, ".xml", StringComparison.OrdinalIgnoreCase))
                workVM.IsOpenProjectFromCommandLine = _AppWindowVM.ParseTransferNode(Path.GetFullPath(argument), true) != null;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ReleaseAndSaveSettings();
            base.OnExit(e);
        }

        /// <summary>
        /// What the program does on its way out: the messaging is released and the settings saved.
        /// </summary>
        private void ReleaseAndSaveSettings()
        {
            UtilityFunction.Destory_ICPU1();
            Settings.Default.Save();
        }

        /// <summary>
        /// Shows the start-up page; it gives back the page's choices, or null when it was closed
        /// without one. The project type and the work page chosen become the last ones used.
        /// </summary>
        private StartUpWindowViewModel ShowStartUpPage(bool newProjectOnly)
        {
            StartUpWindowViewModel vm = new StartUpWindowViewModel(this);
            vm.SubWndVM = new ProjectNameWindowViewModel(this);
            vm.IsNewProjectMode = newProjectOnly;
            vm.ShowOpenProjectEntries = !newProjectOnly;
            vm.IsMagicProject = LastWorkPageView == ViewMode.MagicDVD;
            StartUpWindow wnd = new StartUpWindow(vm);
            if (MainWindow != null && MainWindow.IsVisible)
                wnd.Owner = MainWindow;
            if (wnd.ShowDialog() != true)
                return null;
            LastWorkPageView = vm.IsMagicProject ? ViewMode.MagicDVD : ViewMode.AdvancedDVDMaker;
            return vm;
        }

        /// <summary>
        /// The new-project command of the main window (on a project page). Coming from the
        /// advanced page, which has just switched to the MagicDVD page, a blank project of the last
        /// type is made there; otherwise the start-up page asks for the type, the page and the name.
        /// Closing the page keeps the open project; with none open, the program ends.
        /// </summary>
        private void NewMyDVDProject(string from)
        {
            DVDMakerViewModelBase workVM = _ViewManager.GetViewModel(_CurrentWorkPageView) as DVDMakerViewModelBase;
            if (workVM == null)
                return;
            if (from == "fromAdvanced")
            {
                workVM.ProjectFileName = string.Empty;
                _AppWindowVM.NewProjectCommand.Execute(LastProjectType);
                return;
            }

            StartUpWindowViewModel vm = ShowStartUpPage(true);
            if (vm == null)
            {
                // Without a project (an opened one that was refused has been closed) the program
                // does not go on: closing the page ends it, as at the first start.
                if (string.IsNullOrEmpty(workVM.ProjectFileName))
                {
                    ReleaseAndSaveSettings();
                    Environment.Exit(0);
                }
                return;
            }
            if (LastWorkPageView != _CurrentWorkPageView)
            {
                if (string.IsNullOrEmpty(workVM.ProjectFileName))
                {
                    // No project is open (an opened one was refused and closed): the pages have
                    // nothing to hand over or save, only the listeners move. The page left takes
                    // the name too, since the refusal waits for a name on it.
                    workVM.ProjectFileName = vm.SubWndVM.NewProjectFileFullName;
                    workVM.SetupNotifications(false);
                    SwitchView(LastWorkPageView);
                    ((DVDMakerViewModelBase)_ViewManager.GetViewModel(_CurrentWorkPageView)).SetupNotifications(true);
                }
                else
                    workVM.SwitchWorkView(true, false);
                workVM = (DVDMakerViewModelBase)_ViewManager.GetViewModel(_CurrentWorkPageView);
            }
            workVM.ProjectFileName = vm.SubWndVM.NewProjectFileFullName;
            _AppWindowVM.NewProjectCommand.Execute(LastProjectType);
        }

        /// <summary>
        /// The auto-save option of the main window starts or stops the auto-save timer.
        /// </summary>
        private void OnAppWindowPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "EnableAutoSave")
                return;
            if (_AppWindowVM.EnableAutoSave)
                _AppWindowVM.StartAutoSave();
            else
                _AppWindowVM.StopAutoSave();
        }

        #region IApplicationController

        public event EventHandler AppExiting;

        public event QueryAppCanCloseEventHandler QueryAppCanClose;

        public event EventHandler Suspending;

        public event EventHandler OperationSystemResumed;

        public event SessionSwitchEventHandler SessionSwitch;

        public event EventHandler OnDVDProjectChanged;

        public event ProjectEventHandler OnProjectReloaded;

        public event ProjectEventHandler OnProjectClosed;

        public event DVDMenuEditorMouseEventHandler DVDMenuEditorMouseEvent;

        public event DVDMenuEditorMouseEventHandler TemplateDesignerEditorMouseEvent;

        public event EventHandler AppWndLoadedEvent;

        public event EventHandler<USBDiskChangedEventArgs> DeviceChangedEvent;

        public event DVDMenuTreeSelectedNodeChangedHandler OnDVDMenuTreeSelectedNodeChanged;

        public void NotifyExitingApplication()
        {
            if (AppExiting != null)
                AppExiting(this, EventArgs.Empty);
        }

        public bool CanExitApplication()
        {
            QueryAppCanCloseEventArgs args = new QueryAppCanCloseEventArgs();
            if (QueryAppCanClose != null)
                QueryAppCanClose(args);
            return !args.Cancel;
        }

        /// <summary>
        /// Closing the main window asks its view model whether the program may end (it saves or
        /// asks first); the program ends with the window.
        /// </summary>
        public void ExitApplication()
        {
            if (MainWindow != null)
                MainWindow.Close();
            else
                Shutdown();
        }

        public void OnSuspending()
        {
            if (Suspending != null)
                Suspending(this, EventArgs.Empty);
        }

        public void OnOperationSystemResumed()
        {
            if (OperationSystemResumed != null)
                OperationSystemResumed(this, EventArgs.Empty);
        }

        public bool IsBlockingSleep { get; set; }

        public bool DefaultProjectAspectIs16x9
        {
            get { return Settings.Default.DefaultProjectAspectIs16x9; }
            set { Settings.Default.DefaultProjectAspectIs16x9 = value; }
        }

        public string DefaultProjectTheme
        {
            get { return Settings.Default.DefaultProjectTheme; }
            set { Settings.Default.DefaultProjectTheme = value; }
        }

        public string AppRootPath
        {
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }

        /// <summary>
        /// The screensaver may start unless the program is keeping the computer awake.
        /// </summary>
        public bool IsScreenSaverAllowed
        {
            get { return !IsBlockingSleep; }
        }

        public void RemoteDesktopPrompt(bool exit)
        {
            if (!UtilityFunction.IsRemoteDesktopConnection())
                return;
            MessageBox.Show(GetStringResource(nameof(RemoteDesktopPrompt)), GetStringResource("AppTitle"));
            if (exit)
                Shutdown();
        }

        /// <summary>
        /// The project names no support page.
        /// </summary>
        public void ShowTechSupport()
        {
        }

        /// <summary>
        /// The project names no feedback page.
        /// </summary>
        public void ShowFeedback()
        {
        }

        public void CheckForUpdates()
        {
            UtilityFunction.Upgrade(UtilityFunction.GetAppWndHWnd(), AppRootPath);
        }

        public void RegisterApplication()
        {
            UtilityFunction.Register(UtilityFunction.GetAppWndHWnd(), AppRootPath);
        }

        public IWindowService WindowService
        {
            get { return _WindowService; }
        }

        public IViewManager ViewManager
        {
            get { return _ViewManager; }
        }

        /// <summary>
        /// The string of the application's resources under the name; where none is defined, the
        /// name itself.
        /// </summary>
        public string GetStringResource(string name)
        {
            string text = TryFindResource(name) as string;
            return text ?? name;
        }

        public Window GetAppWnd()
        {
            return MainWindow;
        }

        public void PutSetting(string name, object value)
        {
            Settings.Default[name] = value;
        }

        public object GetSetting(string name)
        {
            return Settings.Default[name];
        }

        public void NotifyProjectChanged()
        {
            if (OnDVDProjectChanged != null)
                OnDVDProjectChanged(this, EventArgs.Empty);
        }

        public void NotifyProjectReloaded()
        {
            if (OnProjectReloaded != null)
                OnProjectReloaded();
        }

        public void NotifyProjectClosed()
        {
            if (OnProjectClosed != null)
                OnProjectClosed();
        }

        /// <summary>
        /// The menu editor's mouse messages go to the template designer while it is the page shown.
        /// </summary>
        public void NotifyDVDMenuEditorMouseEvent(IntPtr wParam, IntPtr lParam)
        {
            DVDMenuEditorMouseEventHandler handler = _CurrentWorkPageView == ViewMode.TemplateDesigner ? TemplateDesignerEditorMouseEvent : DVDMenuEditorMouseEvent;
            if (handler != null)
                handler(wParam, lParam);
        }

        public void NotifyAppWndLoaded()
        {
            if (AppWndLoadedEvent != null)
                AppWndLoadedEvent(this, EventArgs.Empty);
        }

        public void NotifyDeviceChangedEvent(bool bDeviceArrived, char driveLetter)
        {
            if (DeviceChangedEvent != null)
                DeviceChangedEvent(this, new USBDiskChangedEventArgs() { USBDiskArrived = bDeviceArrived, USBDiskDriveLetter = driveLetter });
        }

        public void NotifyDVDMenuTreeSelectedNodeChangedHandler(UEDVDMenuTreeItemData selectedNode, UEDVDMenuTreeItemData newTitleNode, UEDVDMenuTreeItemData oldTitleNode, UEDVDMenuTreeItemData newChapterMenuNode, bool isChapterMenuNode = false)
        {
            if (OnDVDMenuTreeSelectedNodeChanged != null)
                OnDVDMenuTreeSelectedNodeChanged(selectedNode, newTitleNode, oldTitleNode, newChapterMenuNode, isChapterMenuNode);
        }

        /// <summary>
        /// Shows the page's view in the main window; a project page becomes the last work page.
        /// </summary>
        public void SwitchView(ViewMode mode)
        {
            _CurrentWorkPageView = mode;
            if (mode != ViewMode.TemplateDesigner)
                LastWorkPageView = mode;
            _AppWindowVM.MainViewContentMode = mode;
            ((AppWindow)MainWindow).ViewContainer.Content = _ViewManager.GetView(mode);
        }

        /// <summary>
        /// enableViewContainer and enableMenuBar enable the page and the menu bar; displayAnimation
        /// shows the busy ring, and the program counts as busy while it shows.
        /// </summary>
        public void EnableAppWnd(bool enableViewContainer, bool enableMenuBar, bool displayAnimation)
        {
            _AppWindowVM.IsViewContainerEnabled = enableViewContainer;
            _AppWindowVM.IsMenuBarEnabled = enableMenuBar;
            _AppWindowVM.IsSpinnerVisible = displayAnimation;
        }

        public bool IsAppBusyNow()
        {
            return _AppWindowVM.IsSpinnerVisible;
        }

        /// <summary>
        /// The default busy text is none.
        /// </summary>
        public void SetAppWindowBusyText(string strMessageText = "")
        {
            _AppWindowVM.MessageText = strMessageText;
        }

        /// <summary>
        /// An empty title gives the program's title.
        /// </summary>
        public void SetAppWindowTitleText(string strTitleText = "")
        {
            _AppWindowVM.AppTitleText = string.IsNullOrEmpty(strTitleText) ? GetStringResource("AppTitle") : strTitleText;
        }

        public void ImportThemeFile(string strFileName)
        {
            _AppWindowVM.ImportThemeFile(strFileName);
        }

        /// <summary>
        /// Starts (or resumes) the auto-save timer while the auto-save option is on.
        /// </summary>
        public void StartAutoSave()
        {
            if (_AppWindowVM.EnableAutoSave)
                _AppWindowVM.StartAutoSave();
        }

        public void PauseAutoSave()
        {
            _AppWindowVM.PauseAutoSave();
        }

        public bool ShowProjectSelectionPage
        {
            get { return Settings.Default.ShowProjectSelectionPage; }
            set { Settings.Default.ShowProjectSelectionPage = value; }
        }

        public MyDVDProjectType LastProjectType
        {
            get { return Settings.Default.LastProjectType; }
            set { Settings.Default.LastProjectType = value; }
        }

        public ViewMode LastWorkPageView
        {
            get { return Settings.Default.LastWorkPageView; }
            set { Settings.Default.LastWorkPageView = value; }
        }

        public ViewMode CurrentWorkPageView
        {
            get { return _CurrentWorkPageView; }
        }

        /// <summary>
        /// Also written to the registry's LastOpenProject value.
        /// </summary>
        public string LastOpenedOrSavedProject
        {
            get { return Settings.Default.LastOpenedOrSavedProject; }
            set
            {
                Settings.Default.LastOpenedOrSavedProject = value;
                UtilityFunction.SaveProjectFileFullPathToRegistry(value);
            }
        }

        #endregion
    }
}
