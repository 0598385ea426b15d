/*
 * Acts as the main window's view model: it exposes the menu commands for the project lifecycle
 * (new, open, save, save as, preview, burn, erase, validate, settings, upgrade, register, theme
 * import) and forwards them to the singleton DVDProjectManager.Inst and to the application
 * controller. Project operations run in two halves: a command disables the window and shows busy
 * text, and a completion event subscribed in the constructor later re-enables it, updates the
 * title and continues the work. A few fields carry state across these halves: lastSavedPath,
 * _IsAutoSaving, _ExitAfterSaveProject and TransferCommandLineProjectFileName. WndProc takes
 * messages from other processes carrying a project path or an XML transfer file and routes them
 * into the open or new-project flow. Theme packages are unzipped, have their XML paths rebased,
 * and are copied into a themes folder under Documents. A short recent-files list is kept in an XML
 * cache file in the temp folder.
 */
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Microsoft.Win32;
using System.IO;
using Cyrofen.MyDVDApp.Utility;
using System.Threading;
using Cyrofen.MyDVDApp.Utility.General;
using System.Windows.Input;
using System.Xml;
using Cyrofen.MyDVDApp.Utility.General.TransferPackage;
using Cyrofen.Samples;
using TransferPackage = Cyrofen.MyDVDApp.Utility.General.TransferPackage;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Windows;
using System.Runtime.InteropServices;
using Microsoft.WindowsAPICodePack.Dialogs.Controls;

namespace Cyrofen.MyDVDApp.ViewModels
{
    /// <summary>
    /// _AppController, used throughout, is the controller handed to the base class by the
    /// constructor; views, dialogs, string resources and window enablement all go through it.
    /// </summary>
    public class AppWindowViewModel : ViewModelBase
    {
        #region constructor
        /// <summary>
        /// Adds handlers to three completion events of the shared DVDProjectManager.Inst, so they
        /// run for every later new, save or open started anywhere in the app. Each instance adds
        /// its own handlers, so a second instance would run each handler twice.
        /// </summary>
        public AppWindowViewModel(IApplicationController appController)
            : base(appController)
        {
            DVDProjectManager.Inst.NewProjectCompletedEvent += OnNewProjectCompleted;
            // One handler serves two kinds of save. Manual saves go through SaveProjectFile, which
            // disabled the window. Auto saves go through AutoSaveProject, which did not, and set
            // _IsAutoSaving first. The flag tells the two apart. On the auto-save path the flag is
            // cleared here, and that is what lets the next auto-save tick, or the exit wait loop
            // in CanExitApplication, go ahead.
            DVDProjectManager.Inst.SaveProjectCompletedEvent += (IntPtr wParam, IntPtr lParam) => 
            {
                // When auto-save is progressing, don't reset AppWnd enablement or it may bring about cancelling the last video selection in MyDVD app
                if(!_IsAutoSaving)
                {
                    _AppController.EnableAppWnd(true, true, false);
                    _AppController.SetAppWindowBusyText(string.Empty);
                }
                else
                    _IsAutoSaving = false;

                // _ExitAfterSaveProject is set only by CanExitApplication. It is cleared before
                // exiting so that a later save completion cannot trigger a second exit.
                if(_ExitAfterSaveProject)
                {
                    _ExitAfterSaveProject = false;
                    _AppController.ExitApplication();
                }
            };

            DVDProjectManager.Inst.OpenProjectCompletedEvent += OnOpenProjectCompleted;
            // 0.28 is the busy-ring opacity; OnNewProjectCompleted and OnOpenProjectCompleted set
            // the same value again after each load.
            _BusyRingContainerOpacity = 0.28;
        }

        /// <summary>
        /// allShow is a local that is always true, so the separator shows when upgrade or register
        /// is allowed, or when blur is not yet activated and the activate menu item should be
        /// shown. Example: upgrade false, register false, not activated, item shown gives true; the
        /// same case after activation gives false.
        /// </summary>
        public bool ShowUpgradeAndRegisterMenuItemSepter
        {
            get
            {
                bool allShow = true;
                bool showSeptr = AllowUpgrade || AllowRegister;

                if (!UtilityFunction.CFAIsBlurActivated() && UtilityFunction.ShowActivateBlurayMenuItem())
                {
                    showSeptr = showSeptr || allShow;
                }
                return showSeptr;
            }
        }
        
        /// <summary>
        /// Reads the configuration again on every get. The dictionary indexer throws
        /// KeyNotFoundException if the "upgrade-allowed" key is absent from the returned map.
        /// </summary>
        public bool AllowUpgrade
        {
            get
            {
                Dictionary<string, bool> ControlFeatures = UtilityFunction.CheckUpgradeAndRegisterAllowedFromConfiguraionFile();
                return ControlFeatures["upgrade-allowed"];
            }
        }

        /// <summary>
        /// Same per-call configuration read as AllowUpgrade, using the "register-allowed" key.
        /// </summary>
        public bool AllowRegister
        {
            get
            {
                Dictionary<string, bool> ControlFeatures = UtilityFunction.CheckUpgradeAndRegisterAllowedFromConfiguraionFile();
                return ControlFeatures["register-allowed"];
            }
        }
          
        #endregion

        #region Public Properties

        private string _MessageText;
        private string _AppTitleText;
        private double _BusyRingContainerOpacity;
        private object _FameContentView;
        private bool _bEnableAutoSave;
        private DelegateCommand _AboutCommand;
        private DelegateCommand<MyDVDProjectType> _NewProjectCommand;
        private DelegateCommand _OpenProjectCommand;
        private DelegateCommand _SaveAsProjectCommand;
        /// <summary>
        /// Path of the last project opened or saved. SaveProject saves straight to it when it is
        /// non-empty and otherwise falls back to Save As. It is set by open, by SaveProjectFile and
        /// by OnAppWndLoaded, and cleared when a new project is requested.
        /// </summary>
        private string lastSavedPath;
        private DelegateCommand _SaveProjectCommand;
        private DelegateCommand _PreviewProjectCommand;
        private DelegateCommand _ProjectSettingCommand;
        private DelegateCommand _BurnProjectCommand;
        private DelegateCommand _ExipAppCommand;
        private DelegateCommand _EraseDiscCommand;
        private DelegateCommand _ValidateProjectCommand;
        private DelegateCommand _AddIntroVideocommand;
        private bool _CanAddIntroVideo;
        private DelegateCommand<string> _NewMyDVDProjectCommand;
        private bool _CanNewMyDVDProjectCommand;
        private bool _ShowActivateBlurayCommand;

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        private bool _IsSpinnerVisible = false;
        private bool _IsViewContainerEnabled = false;
        private bool _IsMenuBarEnabled = false;
        private ViewMode _MainViewContentMode = ViewMode.AdvancedDVDMaker;
        /// <summary>
        /// Raised by CanExitApplication when exit must wait for a save; the
        /// SaveProjectCompletedEvent handler reads it and exits.
        /// </summary>
        private bool _ExitAfterSaveProject = false;
        /// <summary>
        /// Backing list for the recent-files menu. AddRecent and AddRecentToLast keep it at four
        /// items or fewer, and LoadRecent and SaveRecent move it to and from the cache XML.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<MenuItem> _openRecentItems = new System.Collections.ObjectModel.ObservableCollection<MenuItem>();

        /// <summary>
        /// Each set raises the change notification, even when the value is unchanged.
        /// </summary>
        public bool IsSpinnerVisible
        {
            get { return _IsSpinnerVisible; }
            set
            {
                _IsSpinnerVisible = value;
                OnPropertyChanged("IsSpinnerVisible");
            }
        }

        public bool IsViewContainerEnabled
        {
            get { return _IsViewContainerEnabled; }
            set
            {
                _IsViewContainerEnabled = value;
                OnPropertyChanged("IsViewContainerEnabled");
            }
        }

        public bool IsMenuBarEnabled
        {
            get { return _IsMenuBarEnabled; }
            set
            {
                _IsMenuBarEnabled = value;
                OnPropertyChanged("IsMenuBarEnabled");
            }
        }

        public string MessageText
        {
            get
            {
                return _MessageText;
            }
            set
            {
                SetProperty(ref _MessageText, value, "MessageText");
            }
        }

        public string AppTitleText
        {
            get
            {
                return _AppTitleText;
            }
            set
            {
                SetProperty(ref _AppTitleText, value, "AppTitleText");
            }
        }

        /// <summary>
        /// IsNotTemplateDesignerMode is computed from this field, so its notification is raised
        /// here too; without it, bindings to that property would keep the old mode.
        /// </summary>
        public ViewMode MainViewContentMode
        {
            get { return _MainViewContentMode;  }
            set
            {
                SetProperty(ref _MainViewContentMode, value, "MainViewContentMode");
                OnPropertyChanged("IsNotTemplateDesignerMode");
            }
        }

        public double BusyRingContainerOpacity
        {
            get
            {
                return _BusyRingContainerOpacity;
            }
            set
            {
                SetProperty(ref _BusyRingContainerOpacity, value, "BusyRingContainerOpacity");
            }
        }

        public object FameContentView
        {
            get
            {
                return _FameContentView;
            }
            set
            {
                SetProperty(ref _FameContentView, value, "FameContentView");
            }
        }

        public bool EnableAutoSave
        {
            get
            {
                return _bEnableAutoSave;
            }
            set
            {
                SetProperty(ref _bEnableAutoSave, value, "EnableAutoSave");
            }
        }

        public bool IsNotTemplateDesignerMode
        {
            get
            {
                return _MainViewContentMode != ViewMode.TemplateDesigner;
            }
        }

        /// <summary>
        /// Fetched from the view manager on each access. It is null when no view model is
        /// registered for TemplateDesigner or the registered one is another type, which is why
        /// callers test it before use.
        /// </summary>
        public TemplateDesignerViewModel TemplateDesignerVM
        {
            get
            {
                return _AppController.ViewManager.GetViewModel(ViewMode.TemplateDesigner) as TemplateDesignerViewModel;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<MenuItem> OpenRecentItems
        {
            get
            {
                return _openRecentItems;
            }
        }

        /// <summary>
        /// Commands are built on first access and cached, so every binding receives the same
        /// command instance.
        /// </summary>
        public ICommand AboutCommand
        {
            get
            {
                if (_AboutCommand == null)
                {
                    _AboutCommand = new DelegateCommand(ShowAbout);
                }

                return _AboutCommand;
            }
        }

        private void ShowAbout()
        {
            _AppController.WindowService.ShowDialog("About", new AboutWindowViewModel(_AppController));
        }

		/// <summary>
		/// Disables the window with busy text, closes the current project and starts an
		/// asynchronous create. The window is re-enabled later by OnNewProjectCompleted, not here.
		/// The theme path comes from the app root and the default aspect, and the default theme and
		/// aspect are passed alongside it.
		/// </summary>
		public ICommand NewProjectCommand
		{
			get
			{
				if(_NewProjectCommand == null)
				{
					_NewProjectCommand = new DelegateCommand<MyDVDProjectType>(
						(MyDVDProjectType projectType) =>
						{
							_AppController.EnableAppWnd(false, false, true);
							_AppController.SetAppWindowBusyText(_AppController.GetStringResource("Creating_Project_Label"));

							DVDProjectManager.Inst.CloseProject();
							// The branches differ only in the project type passed. Any value that
							// is not AVCHD, Blu-ray or UltraHD Blu-ray, DVDProject included,
							// creates a DVD project.
							if(projectType == MyDVDProjectType.AVCHDProject)
								DVDProjectManager.Inst.NewProjectAsync(MyDVDProjectType.AVCHDProject, UtilityFunction.CominbeDVDThemePathFromAppRoot(_AppController.AppRootPath, _AppController.DefaultProjectAspectIs16x9, null), _AppController.DefaultProjectTheme, _AppController.DefaultProjectAspectIs16x9);
							else if (projectType == MyDVDProjectType.BlurayProject)
								DVDProjectManager.Inst.NewProjectAsync(MyDVDProjectType.BlurayProject, UtilityFunction.CominbeDVDThemePathFromAppRoot(_AppController.AppRootPath, _AppController.DefaultProjectAspectIs16x9, null), _AppController.DefaultProjectTheme, _AppController.DefaultProjectAspectIs16x9);
							else if(projectType == MyDVDProjectType.UltraHDBlurayProject)
								DVDProjectManager.Inst.NewProjectAsync(MyDVDProjectType.UltraHDBlurayProject, UtilityFunction.CominbeDVDThemePathFromAppRoot(_AppController.AppRootPath, _AppController.DefaultProjectAspectIs16x9, null), _AppController.DefaultProjectTheme, _AppController.DefaultProjectAspectIs16x9);
							else
								DVDProjectManager.Inst.NewProjectAsync(MyDVDProjectType.DVDProject, UtilityFunction.CominbeDVDThemePathFromAppRoot(_AppController.AppRootPath, _AppController.DefaultProjectAspectIs16x9, null), _AppController.DefaultProjectTheme, _AppController.DefaultProjectAspectIs16x9);

							// LastProjectType is reused by OnOpenProjectCompleted when an opened
							// file turns out to be invalid and the user asks for a new project.
							// Clearing lastSavedPath makes a Save before completion go through
							// Save As; OnNewProjectCompleted sets the path again when it saves.
							_AppController.LastProjectType = projectType;
							lastSavedPath = string.Empty;
						});
				}
				return _NewProjectCommand;
			}
		}

        public ICommand OpenProjectCommand
        {
            get
            {
                if (_OpenProjectCommand == null)
                {
                    _OpenProjectCommand = new DelegateCommand(() =>
                    {
						// In the template designer the command opens a template instead of a
						// project, and nothing below runs.
						if(MainViewContentMode == ViewMode.TemplateDesigner)
						{
							if(TemplateDesignerVM == null)
								return;

							TemplateDesignerVM.OpenTemplate();
						}
						else
						{
							//Check to prompt save confirmation if any
							if(DVDProjectManager.Inst.IsProjectChanged)
							{
								MessageBoxResult result = MessageBox.Show(_AppController.GetStringResource("Project_AskForSave"), "", MessageBoxButton.YesNo);
								if(result == MessageBoxResult.Yes)
									SaveProject();
							}

							OpenFileDialog openFileDialog = new OpenFileDialog();
							openFileDialog.Multiselect = false;
							openFileDialog.Filter = _AppController.GetStringResource("Project_File_Filter_Desp") + "(*.mydvd)|*.mydvd";
							openFileDialog.Title = _AppController.GetStringResource("Project_Open");
							openFileDialog.CheckFileExists = true;

							string strCurrentProject = string.Empty;
							// The dialog starts in the folder of the current project. It falls
							// back to Documents when the project has no folder or the current page
							// view model is not a DVDMakerViewModelBase. strCurrentProject is kept
							// for the same-file check further down.
							DVDMakerViewModelBase viewModel = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
							if(viewModel != null)
							{
								string strCurrentProjectPath = Path.GetDirectoryName(viewModel.ProjectFileName);
								if(!string.IsNullOrEmpty(strCurrentProjectPath))
								{
									openFileDialog.InitialDirectory = strCurrentProjectPath;
								}
								else
								{
									openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
								}

								strCurrentProject = viewModel.ProjectFileName;
							}
							else
							{
								openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
							}

							string strSelectedProject = string.Empty;
							// A path handed over by WndProc skips the dialog. It is cleared after
							// this single use, so the next open shows the dialog again.
							if(string.IsNullOrEmpty(TransferCommandLineProjectFileName))
							{
								if(openFileDialog.ShowDialog(_AppController.GetAppWnd()) == true)
								{
									if(openFileDialog.FileName != null)
									{
										strSelectedProject = openFileDialog.FileName;
									}
								}
							}
							else
							{
								strSelectedProject = TransferCommandLineProjectFileName;
								TransferCommandLineProjectFileName = string.Empty;
							}

							if(!string.IsNullOrEmpty(strSelectedProject))
							{
								// Plain string equality, so the same file written with different
								// case or separators counts as a different project and is
								// reloaded.
								if(strSelectedProject == strCurrentProject)
								{
									// It seems open project just reload current project in DVD Editor - 368380DIVA - [MyDVD] Open saved project failed once has opened a project
									return;
								}
								// Order matters: the window is disabled and the current project
								// closed before the MagicDVD drag control is reset and the new
								// file is opened.
								_AppController.EnableAppWnd(false, false, true);
								_AppController.SetAppWindowBusyText(_AppController.GetStringResource("Opening_Project_Label"));

								DVDProjectManager.Inst.CloseProject();
								
								MagicDVDMakerViewModel vm = _AppController.ViewManager.GetViewModel(ViewMode.MagicDVD) as MagicDVDMakerViewModel;
								if(vm != null)
								{
									vm.DraggableMovieCtrlVM.Reset();
								}

                                DVDProjectManager.Inst.OpenProject(strSelectedProject, true);
                                
								// The path is recorded right after OpenProject is called, before
								// OpenProjectCompletedEvent fires, so Save targets the opened
								// file. The cast on the next lines assumes the current page view
								// model is a DVDMakerViewModelBase.
								lastSavedPath = strSelectedProject;
								_AppController.LastOpenedOrSavedProject = lastSavedPath;
								DVDMakerViewModelBase dvdProjectVM = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
								dvdProjectVM.ProjectFileName = lastSavedPath;
							}
						}
                    });
                }
                return _OpenProjectCommand;
            }
        }

		/// <summary>
		/// Runs when an asynchronous create finishes. It notifies the controller, re-enables the
		/// window, resets the busy ring and frame content, gives the project a file name if it has
		/// none, sets the title and intro-video state, and after one second saves the file and
		/// resumes any command-line transfer.
		/// </summary>
		private void OnNewProjectCompleted(IntPtr wParam, IntPtr lParam)
        {
            // The action runs AppLoadedForCommandLineAction only when a transfer from the command
            // line is pending and the action is set; otherwise it does nothing.
            Action<DVDMakerViewModelBase> addTransferTitleAction = new Action<DVDMakerViewModelBase>((DVDMakerViewModelBase vm) => {
                if (vm.TransferVideoFromCommandLine != null)
                {
                    if (vm.AppLoadedForCommandLineAction != null)
                    {
                        vm.AppLoadedForCommandLineAction();
                    }
                }
            });

            _AppController.NotifyProjectChanged();
			_AppController.EnableAppWnd(true, true, false);
			BusyRingContainerOpacity = 0.28;

			if(FameContentView != null)
			{
				FameContentView = null;
			}

			DVDMakerViewModelBase dvdVM = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
			// A project without a file name takes one from ProjectNameWindowViewModel; only its
			// NewProjectFileFullName is read here. This name is what the delayed save below writes
			// to.
			if(string.IsNullOrEmpty(dvdVM.ProjectFileName))
			{
				ProjectNameWindowViewModel nameWindowViewModel = new ProjectNameWindowViewModel(_AppController);
				dvdVM.ProjectFileName = nameWindowViewModel.NewProjectFileFullName;
			}
            _AppController.SetAppWindowTitleText(Path.GetFileNameWithoutExtension(dvdVM.ProjectFileName));
			// Intro videos are offered for every project type except AVCHD.
			CanAddIntroVideo = DVDProjectManager.Inst.ProjectType != MyDVDProjectType.AVCHDProject;

            // With a transfer pending and the MagicDVD page current, the work view is switched
            // before the delayed save runs.
            if (dvdVM.TransferVideoFromCommandLine != null && _AppController.CurrentWorkPageView== ViewMode.MagicDVD)
            {
                dvdVM.SwitchWorkView(false, true);
            }

            //To add a 1 sec delay time for project saving when create a new project to let the cd state troggered by first preview command run earlier.
            DispatcherTimer delayTimer = new DispatcherTimer();
            delayTimer.Interval = new TimeSpan(0, 0, 1); //set an 1 sec time out timer
            delayTimer.Tick += (object s, EventArgs a) =>
            {
                delayTimer.Stop();
                // The view model is fetched again inside the tick because the SwitchWorkView call
                // above can change the current work page; the dvdVM captured earlier may no longer
                // be the active one.
                dvdVM = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
                // The save goes through SaveProjectFile, so the window is disabled again until
                // SaveProjectCompletedEvent fires. The pending transfer is resumed only after the
                // save has been started.
                SaveProjectFile(dvdVM.ProjectFileName);
                addTransferTitleAction(dvdVM);
                
            };
            delayTimer.Start();
        }

		/// <summary>
		/// Runs when an open finishes. It first sends a transfer for another disc type to a new
		/// project. It then checks the loaded type against configuration, rejects a project that
		/// has no root menu and is not menuless, and otherwise switches views, refreshes titles and
		/// resumes any pending transfer.
		/// </summary>
		private void OnOpenProjectCompleted(IntPtr wParam, IntPtr lParam)
		{
            bool bIsAllowedProjectType = true;
            string neededProjectTypeString = "";

            // Disallow to switch different dics: 【MyDVD】App may become crash when open AVCHD project but trigger from transfer of import title from MPE side
            MyDVDProjectType oldProject = DVDProjectManager.Inst.ProjectType;
            DVDMakerViewModelBase dvdvm = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
            // A transfer whose disc format differs from the loaded project is marked IsNew and
            // sent to NewProjectCommand. The handler returns at once, so none of the checks below
            // run for this open.
            if (dvdvm != null && dvdvm.TransferVideoFromCommandLine != null)
            {
                MyDVDProjectType targetProject = dvdvm.GetDiscTypeFromTransferString((dvdvm.TransferVideoFromCommandLine as TitleTransfer).Project.DiscFormat);
                if (targetProject != oldProject)
                {
                    //To switch to create a new empty project
                    (dvdvm.TransferVideoFromCommandLine as TitleTransfer).Project.IsNew = "true";
                    NewProjectCommand.Execute(targetProject);
                    return;
                }
            }

            // Blu-ray needs both the "bd-project" configuration flag and BDProjectEnabled. DVD,
            // AVCHD and UltraHD need only their own flag. Example: a Blu-ray project with
            // "bd-project" true but BDProjectEnabled false is refused, and the message names "BD".
            if (oldProject == MyDVDProjectType.BlurayProject)
            {
                Dictionary<string, bool> bluraySupportFeatures = UtilityFunction.CheckAllowedProjectTypesFromConfiguraionFile();
                if (!bluraySupportFeatures["bd-project"])
                {
                    bIsAllowedProjectType = false;
                    neededProjectTypeString = "BD";
                }
                else
                {
                    if (!UtilityFunction.BDProjectEnabled())
                    {
                        bIsAllowedProjectType = false;
                        neededProjectTypeString = "BD";
                    }
                }
            }
            else if (oldProject == MyDVDProjectType.AVCHDProject)
            {
                Dictionary<string, bool> avchdSupportFeatures = UtilityFunction.CheckAllowedProjectTypesFromConfiguraionFile();
                if (!avchdSupportFeatures["avchd-project"])
                {
                    bIsAllowedProjectType = false;
                    neededProjectTypeString = "AVCHD";
                }
            }
            else if (oldProject == MyDVDProjectType.DVDProject)
            {
                Dictionary<string, bool> dvdSupportFeatures = UtilityFunction.CheckAllowedProjectTypesFromConfiguraionFile();
                if (!dvdSupportFeatures["dvd-project"])
                {
                    bIsAllowedProjectType = false;
                    neededProjectTypeString = "DVD";
                }
            }
            else if(oldProject == MyDVDProjectType.UltraHDBlurayProject)
            {
                Dictionary<string, bool> ultraHDBlurayFeatures = UtilityFunction.CheckAllowedProjectTypesFromConfiguraionFile();
                if (!ultraHDBlurayFeatures["uhdbd-project"])
                {
                    bIsAllowedProjectType = false;
                    neededProjectTypeString = "UltraHD";
                }
            }


            // A refused type is closed, any transfer is dropped and the file name is cleared.
            // NewMyDVDProjectCommand, which must have been assigned from outside, then runs
            // repeatedly. The loop ends only when that command leaves a non-empty ProjectFileName
            // on dvdvm.
            if(!bIsAllowedProjectType)
			{
                string apptitle = _AppController.GetStringResource("AppTitle");
                string messagedesp = string.Format(_AppController.GetStringResource("Not_Allowed_Project_Type_message"), neededProjectTypeString);
                System.Windows.MessageBox.Show(messagedesp, apptitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                DVDProjectManager.Inst.CloseProject();
                if (dvdvm.TransferVideoFromCommandLine != null)
                {
                    dvdvm.TransferVideoFromCommandLine = null;
                }
                dvdvm.ProjectFileName = string.Empty;
                while (string.IsNullOrEmpty(dvdvm.ProjectFileName))
                {
                    NewMyDVDProjectCommand.Execute(null);
                }
            }
            else { 
                // A project with no root menu that is not marked menuless is treated as invalid.
                // Yes creates a new project of LastProjectType; No exits the application.
                object menuNode = DVDProjectManager.Inst.GetRootMenu();
                bool bMenuLess = DVDProjectManager.Inst.MenuLess;
                if (menuNode == null && !bMenuLess)
                {
                    string caption = _AppController.GetStringResource("OpenProject_InvalidProject_Title");
                    if (System.Windows.MessageBox.Show(caption, _AppController.GetStringResource("AppTitle"), System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                    {
                        NewProjectCommand.Execute(_AppController.LastProjectType);
                    }
                    else
                    {
                        _AppController.ExitApplication();
                    }
                }
                else
                {
                    bool bIsMagicProject = DVDProjectManager.Inst.IsMagicProject();

                    BusyRingContainerOpacity = 0.28;

                    if (FameContentView != null)
                    {
                        FameContentView = null;
                    }


                    // Advanced project should be opened
                    DVDMakerViewModelBase viewModel = null;
                    // Without a transfer, a Magic project shown in the Advanced page, or an
                    // Advanced project shown in the Magic page, switches the view. With a transfer
                    // of the matching disc type, the view is switched when the Advanced page is
                    // not current. Otherwise the transfer is dropped.
                    if (dvdvm.TransferVideoFromCommandLine == null)
                    {
                        if (bIsMagicProject && _AppController.CurrentWorkPageView == ViewMode.AdvancedDVDMaker
                        || !bIsMagicProject && _AppController.CurrentWorkPageView == ViewMode.MagicDVD)  //try to switch to advanced dvd maker project
                        {
                            viewModel = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
                            viewModel.SwitchWorkView(true, !bIsMagicProject);
                        }
                    }
                    else
                    {
                        if (DVDProjectManager.Inst.ProjectType == dvdvm.GetDiscTypeFromTransferString((dvdvm.TransferVideoFromCommandLine as TitleTransfer).Project.DiscFormat))
                        {
                            if (_AppController.CurrentWorkPageView != ViewMode.AdvancedDVDMaker)
                            {
                                viewModel = dvdvm;
                                viewModel.SwitchWorkView(true, !bIsMagicProject);
                            }
                        }
                        else
                        {
                            dvdvm.TransferVideoFromCommandLine = null;
                        }
                    }

                    // The working view is made visible here in case it was hidden while loading.
                    UIElement workingView = _AppController.ViewManager.GetView(_AppController.CurrentWorkPageView) as UIElement;
                    if (workingView != null && workingView.Visibility != System.Windows.Visibility.Visible)
                    {
                        workingView.Visibility = System.Windows.Visibility.Visible;
                    }

                    // After a view switch, the title and reload notifications wait two seconds on
                    // a DispatcherTimer. Without a switch they run at once.
                    if (viewModel != null)
                    {
                        System.Windows.Threading.DispatcherTimer delayTimer = new System.Windows.Threading.DispatcherTimer();
                        delayTimer.Interval = new TimeSpan(0, 0, 2); //set an 2 sec time out timer
                        delayTimer.Tick += (object s, EventArgs a) =>
                        {
                            delayTimer.Stop();
                            
                            DVDProjectManager.Inst.NotifyTitlesChanged();
                            _AppController.NotifyProjectReloaded();

                            TitleTransfer transferCmdLine = dvdvm.TransferVideoFromCommandLine as TitleTransfer;
                            if (transferCmdLine != null)
                            {
                                // The transfer is cleared and then reassigned as the same object
                                // with WaitForSelectNode now true, so the property setter runs
                                // with a changed value at each step.
                                transferCmdLine.WaitForSelectNode = true;
                                dvdvm.TransferVideoFromCommandLine = null;
                                dvdvm.TransferVideoFromCommandLine = transferCmdLine;
                            }
                        };
                        delayTimer.Start();
                    }
                    else
                    {
                        DVDProjectManager.Inst.NotifyTitlesChanged();
                        _AppController.NotifyProjectReloaded();

                        // Same resume of the pending transfer as the timer branch, run immediately
                        // because no view switch took place.
                        TitleTransfer transferCmdLine = dvdvm.TransferVideoFromCommandLine as TitleTransfer;
                        if (transferCmdLine != null)
                        {
                            transferCmdLine.WaitForSelectNode = true;
                            dvdvm.TransferVideoFromCommandLine = null;
                            dvdvm.TransferVideoFromCommandLine = transferCmdLine;
                        }
                    }

                    // The title is read from the current page's view model because a switch above
                    // may have changed which page is current.
                    DVDMakerViewModelBase newVM = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
                    _AppController.SetAppWindowTitleText(Path.GetFileNameWithoutExtension(newVM.ProjectFileName));
                    CanAddIntroVideo = DVDProjectManager.Inst.ProjectType != MyDVDProjectType.AVCHDProject;
                }
            }
		}

		public ICommand SaveAsProjectCommand
		{
			get
			{
				if(_SaveAsProjectCommand == null)
				{
					_SaveAsProjectCommand = new DelegateCommand(SaveAsProject);
				}
				return _SaveAsProjectCommand;
			}
		}

		/// <summary>
		/// Disables the window with busy text and starts the save. The SaveProjectCompletedEvent
		/// handler re-enables the window, since _IsAutoSaving is not set on this path. The path and
		/// title are updated right away, before the save is known to have finished.
		/// </summary>
		private void SaveProjectFile(string filePath)
		{
			_AppController.EnableAppWnd(false, false, true);
			_AppController.SetAppWindowBusyText(_AppController.GetStringResource("Saving_Project_Label"));

			DVDProjectManager.Inst.SaveProject(filePath);
			lastSavedPath = filePath;
			_AppController.LastOpenedOrSavedProject = lastSavedPath;

            _AppController.SetAppWindowTitleText(Path.GetFileNameWithoutExtension(filePath));
		}

		/// <summary>
		/// In the template designer this saves the template under a new name. Otherwise it shows a
		/// save dialog prefilled from lastSavedPath, or from the default project-name resource when
		/// there is none.
		/// </summary>
		private void SaveAsProject()
		{
			if(MainViewContentMode == ViewMode.TemplateDesigner)
			{
				if(TemplateDesignerVM == null)
					return;

				TemplateDesignerVM.SaveAsTemplate(true);
			}
			else
			{
			SaveFileDialog saveFileDialog = new SaveFileDialog();
			saveFileDialog.Filter = _AppController.GetStringResource("Project_File_Filter_Desp") + "(*.MyDVD)|*.MyDVD";
			saveFileDialog.DefaultExt = "mydvd";

			if(!string.IsNullOrEmpty(lastSavedPath))
			{
				saveFileDialog.FileName = lastSavedPath;
			}
			else
			{
				saveFileDialog.FileName = _AppController.GetStringResource("Project_Default_Name");
			}

			// The dialog's path is split into folder and name. Example: "C:\Docs\Trip.mydvd" gives
			// InitialDirectory "C:\Docs" and FileName "Trip.mydvd". A default name without a
			// folder gives an empty directory, so Documents is used instead.
			string strInitPath = Path.GetDirectoryName(saveFileDialog.FileName);
			if (!string.IsNullOrEmpty(strInitPath))
			{
				saveFileDialog.InitialDirectory = strInitPath;
			}
			else
			{
				saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			saveFileDialog.FileName = Path.GetFileName(saveFileDialog.FileName);

			if(saveFileDialog.ShowDialog(_AppController.GetAppWnd()) == true)
			{
				if(!string.IsNullOrEmpty(saveFileDialog.FileName))
				{
					// SaveProjectFile runs first; the page view model's ProjectFileName is then
					// set to the chosen path so later Save and Open checks use it.
					SaveProjectFile(saveFileDialog.FileName);
                    DVDMakerViewModelBase dvdVM = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
                    dvdVM.ProjectFileName = saveFileDialog.FileName;
				}
			}
		}
		}

		public ICommand SaveProjectCommand
		{
			get
			{
                // Save can run only while auto save is off. With auto save on, the timer handles
                // saving.
                if (_SaveProjectCommand == null) _SaveProjectCommand = new DelegateCommand(SaveProject
                                                                                            , () => { return !EnableAutoSave; });
				return _SaveProjectCommand;
			}
		}

		/// <summary>
		/// The template designer saves the template. A known lastSavedPath saves in place.
		/// Otherwise Save As is shown. OpenProjectCommand and CanExitApplication also rely on this
		/// fallback.
		/// </summary>
		private void SaveProject()
		{
			if(MainViewContentMode == ViewMode.TemplateDesigner)
			{
				if(TemplateDesignerVM == null)
					return;

				TemplateDesignerVM.SaveTemplate(true);
			}
			else if(lastSavedPath != null && lastSavedPath.Length > 0)
				SaveProjectFile(lastSavedPath);
			else
				SaveAsProject();
		}

        public ICommand PreviewProjectCommand
        {
            get
            {
                if (_PreviewProjectCommand == null)
                {
                    _PreviewProjectCommand = new DelegateCommand(() =>
                    {
                        // The cast assumes the current page view model is a DVDMakerViewModelBase.
                        DVDMakerViewModelBase vm = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
                        vm.PreviewDVDProject(DVDProjectManager.Inst.ProjectDataObj, true);
                    });
                }
                return _PreviewProjectCommand;
            }
        }

        public ICommand ProjectSettingCommand
        {
            get
            {
                if (_ProjectSettingCommand == null)
                {
                    _ProjectSettingCommand = new DelegateCommand(() =>
                    {
                        DVDProjectSettingsObj.IDVDProjectSettingsDlg IDVDProjectSettingsDlg = new DVDProjectSettingsObj.CDVDProjectSettingsDlgClass();
                        bool? isOK = false;
                        // Auto save is paused while the settings dialog is open. The catch makes
                        // sure StartAutoSave runs again even if the dialog throws, in which case
                        // isOK stays false.
                        try
                        {
                            _AppController.PauseAutoSave();
                            isOK = _AppController.WindowService.ShowDialog("ProjectSetting", new ProjectSettingWindowViewModel(_AppController));
                            
                        }
                        catch (System.Exception ex)
                        {
                            System.Console.WriteLine(ex);
                        }
                        _AppController.StartAutoSave();
                        // After OK the project is marked changed. On the Advanced page the menu
                        // tree is reloaded, the manager's MenuObj is refreshed from the root menu,
                        // and the editor shows the root menu unless the project is menuless.
                        if (isOK == true)
                        {
                            DVDProjectManager.Inst.SetProjectChanged();

                            if (_AppController.CurrentWorkPageView == ViewMode.AdvancedDVDMaker)
                            {
                                AdvancedDVDMakerViewModel vm = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as AdvancedDVDMakerViewModel;
                                vm.ReloadDVDMenuTree();
                                //Fix: the GPA acquired AddTitle command could not follow this behavior
                                DVDProjectManager.Inst.MenuObj = DVDProjectManager.Inst.GetRootMenu();
                                if (!DVDProjectManager.Inst.MenuLess)
                                    vm.AxCDSMenuEditCtrl.ViewMenu(DVDProjectManager.Inst.GetRootMenuIDInProject());
                            }
                        }
                    });
                }
                return _ProjectSettingCommand;
            }
        }

        public ICommand BurnProjectCommand
        {
            get
            {
                if (_BurnProjectCommand == null)
                {
                    _BurnProjectCommand = new DelegateCommand(() =>
                    {
                        // The burn and erase commands below both forward to the current page view
                        // model and assume it is a DVDMakerViewModelBase.
                        DVDMakerViewModelBase vm = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
                        vm.BurnDVDProject();
                    });
                }
                return _BurnProjectCommand;
            }
        }

        public ICommand ExitAppCommand
        {
            get
            {
                if (_ExipAppCommand == null)
                {
                    _ExipAppCommand = new DelegateCommand(() =>
                    {
                        _AppController.ExitApplication();
                    });
                }
                return _ExipAppCommand;
            }
        }

        public ICommand EraseDiscCommand
        {
            get
            {
                if (_EraseDiscCommand == null)
                {
                    _EraseDiscCommand = new DelegateCommand(() =>
                    {
                        DVDMakerViewModelBase vm = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
                        vm.EraseDisc();
                    });
                }
                return _EraseDiscCommand;
            }
        }

        public ICommand ValidateProjectCommand
        {
            get
            {
                if (_ValidateProjectCommand == null)
                {
                    _ValidateProjectCommand = new DelegateCommand(() =>
                    {
						// The window is disabled only for the duration of the ValidateProject call
						// and re-enabled as soon as it returns; no completion event is awaited.
						_AppController.EnableAppWnd(false, false, true);
                        DVDProjectManager.Inst.ValidateProject(DVDProjectManager.Inst.ProjectDataObj);
						_AppController.EnableAppWnd(true, true, false);
                    });
                }
                return _ValidateProjectCommand;
            }
        }

        public ICommand AddIntroVideoCommand
        {
            get
            {
                if (_AddIntroVideocommand == null)
                {
                    _AddIntroVideocommand = new DelegateCommand(() =>
                    {
                        // The work goes through the "AddingIntroMovieCommand" RoutedUICommand
                        // defined in the current view's resources, with that view as target.
                        // FindResource throws when the key is missing; the null check covers a
                        // resource that is not a RoutedUICommand.
                        FrameworkElement viewElement = (_AppController.ViewManager.GetView(_AppController.CurrentWorkPageView) as FrameworkElement);
                        if (viewElement != null)
                        {
                            RoutedUICommand command = viewElement.FindResource("AddingIntroMovieCommand") as RoutedUICommand;
                            if (command != null)
                            {
                                command.Execute(null, viewElement);
                            }
                        }
                    });
                }
                return _AddIntroVideocommand;
            }
        }

        /// <summary>
        /// Set false for AVCHD projects by the new and open completion handlers.
        /// </summary>
        public bool CanAddIntroVideo
        {
            get
            {
                return _CanAddIntroVideo;
            }
            set
            {
                _CanAddIntroVideo = value;
                OnPropertyChanged("CanAddIntroVideo");
            }
        }

        /// <summary>
        /// Assigned from outside; OnOpenProjectCompleted executes it in its loop after rejecting a
        /// project type.
        /// </summary>
        public ICommand NewMyDVDProjectCommand
        {
            get;
            set;
        }

        public bool CanNewMyDVDProjectCommand
        {
            get
            {
                return _CanNewMyDVDProjectCommand;
            }
            set
            {
                _CanNewMyDVDProjectCommand = value;
                OnPropertyChanged("CanNewMyDVDProjectCommand");
            }
        }

        public ICommand HelpCommand
        {
            get;
            set;
        }
        private bool _CanExecuteHelpCommand = true;
        public bool CanExecuteHelpCommand
        {
            get
            {
                return _CanExecuteHelpCommand;
            }

            set
            {
                SetProperty(ref _CanExecuteHelpCommand, value, "CanExecuteHelpCommand");
            }
        }

        public bool ShowActivateBlurayCommand
        {
            get
            {
                return _ShowActivateBlurayCommand;
            }
            set
            {
                SetProperty(ref _ShowActivateBlurayCommand, value, "ShowActivateBlurayCommand");
            }
        }

        #endregion

        #region Upgrade_and_register_constrol
        private ICommand _ActivateBlurCommand;
        public ICommand ActivateBlurCommand
        {
            get
            {
                if (_ActivateBlurCommand == null)
                {
                    // Only tries when blur is not already active. The main window handle is passed
                    // as the owner. A successful activation hides the menu command. Any exception
                    // is swallowed, which leaves the command visible.
                    _ActivateBlurCommand = new DelegateCommand(() =>
                    {
                        bool isBlurActive = UtilityFunction.CFAIsBlurActivated();
                        if (!isBlurActive)
                        {
                            try
                            {
                                System.Windows.Interop.WindowInteropHelper helper = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow);
                                bool isActivated = UtilityFunction.ActivateBlurForProduct(helper.Handle, _AppController.GetStringResource("AppTitle"));
                                if (isActivated)
                                {
                                    ShowActivateBlurayCommand = false;
                                }
                            }
                            catch (Exception)
                            {
                                // nop
                            }

                        }
                    });
                }
                return _ActivateBlurCommand;
            }
        }

        
        // Open update URL to check if updates are available.
        private ICommand _UpgradeCommand;
        public ICommand UpgradeCommand
        {
            get
            {
                if (_UpgradeCommand == null)
                {
                    _UpgradeCommand = new DelegateCommand(() =>
                    {
                        // The can-execute check reads the configuration again each time it is
                        // queried, so a changed "upgrade-allowed" flag shows up without a restart.
                        UtilityFunction.Upgrade(UtilityFunction.GetAppWndHWnd(), _AppController.AppRootPath);
                    }, () =>
                    {
                        Dictionary<string, bool> ControlFeatures = UtilityFunction.CheckUpgradeAndRegisterAllowedFromConfiguraionFile();
                        return ControlFeatures["upgrade-allowed"];
                    });
                }
                return _UpgradeCommand;
            }
        }

        
        // Open register URL to activate product.
        private ICommand _RegisterCommand;
        public ICommand RegisterCommand
        {
            get
            {
                if (_RegisterCommand == null)
                {
                    _RegisterCommand = new DelegateCommand(() =>
                    {
                        // Same per-query configuration check as UpgradeCommand, using the
                        // "register-allowed" key.
                        UtilityFunction.Register(UtilityFunction.GetAppWndHWnd(), _AppController.AppRootPath);
                    }, () =>
                    {
                        Dictionary<string, bool> ControlFeatures = UtilityFunction.CheckUpgradeAndRegisterAllowedFromConfiguraionFile();
                        return ControlFeatures["register-allowed"];
                    });
                }
                return _RegisterCommand;
            }
        }



        private ICommand _SettingCommand;
        public ICommand SettingCommand
        {
            get
            {
                if (_SettingCommand == null)
                {
                    _SettingCommand = new DelegateCommand(() =>
                    {
                        _AppController.WindowService.ShowDialog("Setting", new SettingWindowViewModel(_AppController));
                    });
                }
                return _SettingCommand;
            }
        }
        #endregion

        // Theme
        private ICommand _ImportThemeCommand;
        public ICommand ImportThemeCommand
        {
            get
            {
                if (_ImportThemeCommand == null)
                    _ImportThemeCommand = new DelegateCommand(() =>
                    {
                        // The dialog accepts .MyTheme and .menu files and starts in Documents. A
                        // confirmed choice goes to ImportThemeFile.
                        OpenFileDialog openFileDialog = new OpenFileDialog();
                        openFileDialog.Filter = _AppController.GetStringResource("Theme_File_Filter_Desp") + "|*.MyTheme;*.menu";
                        openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        openFileDialog.Multiselect = false;

                        if (openFileDialog.ShowDialog(Application.Current.MainWindow) == true)
                        {
                            ImportThemeFile(openFileDialog.FileName);
                        }
                    });
                return _ImportThemeCommand;
            }
        }

        private const string MY_THEME_EXTENSION = "MyTheme";
        private const string MENU_EXTENSION = "menu";
        /// <summary>
        /// Resolves to "&lt;Documents&gt;\MyDVD Themes". CUSTOM_THEMES_FOLDER_NAME is a const, so
        /// using it before its declaration is fine.
        /// </summary>
        private readonly string _CustomThemesFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), CUSTOM_THEMES_FOLDER_NAME);
        private const string CUSTOM_THEMES_FOLDER_NAME = "MyDVD Themes";
        /// <summary>
        /// Imports a .MyTheme file
        /// </summary>
        /// <param name="strFileName">The .MyTheme file to import</param>
        public void ImportThemeFile(string strFileName)
        {
            string extension = System.IO.Path.GetExtension(strFileName);
            // string.Compare here is case-sensitive, so "Blue.MyTheme" and "Blue.menu" are
            // imported, while "Blue.mytheme" is silently ignored.
            if (string.Compare(extension, "." + MY_THEME_EXTENSION) == 0 || string.Compare(extension, "." + MENU_EXTENSION) == 0)
            {
                _AppController.EnableAppWnd(false, false, true);
                _AppController.SetAppWindowBusyText(_AppController.GetStringResource("Tip_Importing_Theme"));

                // The import runs on a new STA thread so the disabled window keeps painting. Theme
                // registration and list refresh are sent back to the UI thread through
                // Dispatcher.Invoke.
                Thread task = new Thread(() =>
                {
                    string importedThemePath = ImportTheme(strFileName);
                    Application.Current.Dispatcher.Invoke(new System.Action(() =>
                    {
                        // The theme is registered only when ImportTheme returned a path; the
                        // Advanced page's theme list is refreshed in either case.
                        if (!string.IsNullOrEmpty(importedThemePath))
                            ThemeContainer.AddNewTheme(importedThemePath, true);
                        AdvancedDVDMakerViewModel viewModel = _AppController.ViewManager.GetViewModel(ViewMode.AdvancedDVDMaker) as AdvancedDVDMakerViewModel;
                        if (viewModel != null && viewModel.ThemeList != null)
                        {
                            viewModel.RefreshThemeList();
                        }
                    }));
                    _AppController.EnableAppWnd(true, true, false);
                });

                task.SetApartmentState(ApartmentState.STA);
                task.Start();
            }
        }

        /// <summary>
        /// Extract each file into a separate directory
        /// Each .MyTheme file has a .dmsd file for example, the separate directory should be named as same as the .dmsd file
        /// </summary>
        /// <param name="strFileName">The .MyTheme file to extract</param>
        /// <returns>The imported dmsd file path.</returns>
        private string ImportTheme(string strFileName)
        {
            if(string.IsNullOrEmpty(strFileName))
                return string.Empty;

            //Extract to temp folder
            string tempFolder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetFileNameWithoutExtension(strFileName));
            if (!UtilityFunction.ExtractZipToDirectory(strFileName, tempFolder))
                return string.Empty;
            
            //Target theme folder in the user's documents folder
            string targetThemeFolder = System.IO.Path.Combine(_CustomThemesFolder, System.IO.Path.GetFileNameWithoutExtension(strFileName));
            
            //Delete any existing theme folder, so new theme can override existing
            if (System.IO.Directory.Exists(targetThemeFolder))
            {
                // Read-only flags are cleared first because Directory.Delete refuses to remove
                // read-only files.
                UtilityFunction.RemoveDirectoryReadonly(targetThemeFolder);
                
                try
                {
                    System.IO.Directory.Delete(targetThemeFolder, true);
                }
                catch (Exception)
                {
                    MessageBox.Show(_AppController.GetStringResource("Tip_Import_Theme_Failure"));
                    return string.Empty;
                }
            }

            //Make copy the temp folder to the user's documents folder
            bool exported = ExportThemeFolder(tempFolder, _CustomThemesFolder, System.IO.Path.GetFileNameWithoutExtension(strFileName));

            //Try to delete the temp folder
            UtilityFunction.RemoveDirectoryReadonly(tempFolder);
            // The temp folder is removed whether or not the export succeeded.
            System.IO.Directory.Delete(tempFolder, true);

            if (!exported)
            {
                MessageBox.Show(_AppController.GetStringResource("Tip_Import_Theme_Failure"));
                return string.Empty;
            }

			// The returned path follows the pattern "<Documents>\MyDVD Themes\Blue\Blue.dmsd". It
			// is returned only when the export step succeeded.
			return System.IO.Path.Combine(_CustomThemesFolder, System.IO.Path.GetFileNameWithoutExtension(strFileName), System.IO.Path.GetFileNameWithoutExtension(strFileName) + THEME_EXTENSION);
        }

        /// <summary>
        /// Validate the theme folder, a correct theme folder must have the specific file names
        /// </summary>
        /// <param name="themeFolder"></param>
        /// <returns></returns>
        private static bool ValidateThemeDirectory(string themeFolder)
        {
            // The theme name is the folder's last segment with any extension removed. Example:
            // folder "Blue.v2" yields "Blue", so Blue.dmsd is expected, not Blue.v2.dmsd. Returns
            // false at the first missing file.
            string themeName = Path.GetFileNameWithoutExtension(themeFolder);
            if (!File.Exists(Path.Combine(themeFolder, themeName + THEME_EXTENSION))) return false;
            if (!File.Exists(Path.Combine(themeFolder, string.Format(THEME_CHAPM_PNG_FORMAT, themeName)))) return false;
            if (!File.Exists(Path.Combine(themeFolder, string.Format(THEME_MAINM_PNG_FORMAT, themeName)))) return false;
            if (!File.Exists(Path.Combine(themeFolder, string.Format(THEME_THMBN_PNG_FORMAT, themeName)))) return false;
            if (!File.Exists(Path.Combine(themeFolder, string.Format(THEME_MAIN_BGD_FILE_FORMAT, themeName)))) return false;
            if (!File.Exists(Path.Combine(themeFolder, string.Format(THEME_CHAP_BGD_FILE_FORMAT, themeName)))) return false;

            return true;
        }

        private const string THEME_EXTENSION = ".dmsd";
        private const string THEME_CHAPM_PNG_FORMAT = "{0}_chapm.png";
        private const string THEME_MAINM_PNG_FORMAT = "{0}_mainm.png";
        private const string THEME_THMBN_PNG_FORMAT = "{0}_thmbn.png";
        private const string THEME_MAIN_BGD_FILE_FORMAT = "{0}_main.dmsm";
        private const string THEME_CHAP_BGD_FILE_FORMAT = "{0}_chap.dmsm";
        private const string BACKGROUND_FOLDER = "Background";
        private const string THEME_BGD_PLACEHOLDER_RELATIVE_PATH = @"$%CONTENT%\DVD\Mandatory\PlaceHolder.png";
        private const string THEME_BGD_PLACEHOLDER_NEWTEMPLATE_RELATIVE_PATH = @"$%CONTENT%\DVD\Mandatory\Placeholder_Newtemplate.png";
        private const string THEME_BGD_PLACEHOLDER_RELATIVE_PATH_AppDataContent = @"$%APPDATACONTENT%\DVD\Mandatory\PlaceHolder.png";
        private const string THEME_BGD_PLACEHOLDER_NEWTEMPLATE_RELATIVE_PATH_AppDataContent = @"$%APPDATACONTENT%\DVD\Mandatory\Placeholder_Newtemplate.png";

        /// <summary>
        /// File paths containing this marker, or DATACONTENT, refer to shared app content and are
        /// left unchanged by ConvertDMSMFile.
        /// </summary>
        private const string APPDATACONTENT = "%APPDATACONTENT%";

        private const string DATACONTENT = "%CONTENT%"; // Keep for previewing with saved themes

        public const string CUSTOM_BUTTONS_STYLE_FOLDER = "Overlays";

        /// <summary>
        /// The dmsd file is a .xml file, will be without hardcode user path in the imported/exported package 
        /// </summary>
        /// <param name="sourceDmsdFile">The source file to convert</param>
        /// <param name="targetDmsdFile">The target file to convert</param>
        /// <param name="themeName">The theme file name that is also the folder name of the exported package</param>
        /// <param name="newFolder">The folder of the exported package</param>
        /// <returns></returns>
        public static bool ConvertDMSDFile(string sourceDmsdFile, string targetDmsdFile, string themeName, string newFolder)
        {
            // Returns false when either path is empty or the source is missing. Other load
            // exceptions, such as malformed XML, are not caught and reach the caller. XmlResolver
            // is null so no external resources are fetched while loading.
            if (string.IsNullOrEmpty(sourceDmsdFile) || string.IsNullOrEmpty(targetDmsdFile))
                return false;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.PreserveWhitespace = true;
            try
            {
                doc.Load(sourceDmsdFile);
            }
            catch (FileNotFoundException)
            {
                return false;
            }

            IEnumerator menuIterator = doc.GetElementsByTagName("Menu").GetEnumerator();
            while (menuIterator.MoveNext())
            {
                XmlElement menu = menuIterator.Current as XmlElement;
                // Background paths are rebased by suffix. Example: "D:\old\Sunset_main.dmsm" with
                // theme "Blue" and folder "...\MyDVD Themes" becomes "...\MyDVD
                // Themes\Blue\Blue_main.dmsm". A background matching neither "_main.dmsm" nor
                // "_chap.dmsm" is set to an empty string.
                string strBackground = menu.GetAttribute("background");
                string strNewBackground = string.Empty;
                if (strBackground.Contains(string.Format(THEME_MAIN_BGD_FILE_FORMAT, "")))
                    strNewBackground = Path.Combine(newFolder, themeName, string.Format(THEME_MAIN_BGD_FILE_FORMAT, themeName));
                else if (strBackground.Contains(string.Format(THEME_CHAP_BGD_FILE_FORMAT, "")))
                    strNewBackground = Path.Combine(newFolder, themeName, string.Format(THEME_CHAP_BGD_FILE_FORMAT, themeName));

                menu.SetAttribute("background", strNewBackground);

                string strAudio = menu.GetAttribute("audio");
                if (!string.IsNullOrEmpty(strAudio))
                {
                    // Menu audio keeps only its file name and is moved under the theme's
                    // Background folder, which ExportThemeFolder copies.
                    string strNewAudio = Path.Combine(newFolder, themeName, BACKGROUND_FOLDER, Path.GetFileName(strAudio));

                    menu.SetAttribute("audio", strNewAudio);
                }
            }

            IEnumerator overlaysIterator = doc.GetElementsByTagName("Overlay").GetEnumerator();
            while (overlaysIterator.MoveNext())
            {
                XmlElement overlays = overlaysIterator.Current as XmlElement;
                string strAlphamask = overlays.GetAttribute("alphaMask");
                if (!string.IsNullOrEmpty(strAlphamask) && !strAlphamask.Contains(DATACONTENT))
                {
                    string strMaskFileName = Path.GetFileName(strAlphamask);
                    string strnewAlphaMask = Path.Combine(newFolder, themeName, "Mask", strMaskFileName);

                    overlays.SetAttribute("alphaMask", strnewAlphaMask);
                }

                // Overlay sources that point at shared %CONTENT% files or carry a "moniker::"
                // reference are left alone. Others are rebased, by file name, into the theme's
                // Overlays folder.
                string strSource = overlays.GetAttribute("source");
                if (!string.IsNullOrEmpty(strSource) && !strSource.Contains(DATACONTENT) && !strSource.Contains("moniker::"))
                {
                    string strNewSource = Path.Combine(newFolder, themeName, CUSTOM_BUTTONS_STYLE_FOLDER, Path.GetFileName(strSource));

                    overlays.SetAttribute("source", strNewSource);
                }

                string matte = overlays.GetAttribute("alphaMask");
                if (!string.IsNullOrEmpty(matte) && !matte.Contains(DATACONTENT))
                {
                    string strNewMatte = Path.Combine(newFolder, themeName, CUSTOM_BUTTONS_STYLE_FOLDER, Path.GetFileName(matte));

                    overlays.SetAttribute("alphaMask", strNewMatte);
                }
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // The writer is created outside the try, so an exception from XmlWriter.Create reaches
            // the caller. A failed Save closes the writer and returns false.
            XmlWriter writer = XmlWriter.Create(targetDmsdFile, settings);
            try
            {
                doc.Save(writer);
            }
            catch (Exception)
            {
                writer.Close();
                return false;
            }

            writer.Close();
            return true;
        }

        /// <summary>
        /// The dmsm file is a .xml file, will be without hardcode user path in the imported/exported package 
        /// </summary>
        /// <param name="sourceDmsmFile">The source file to convert</param>
        /// <param name="targetDmsmFile">The target file to convert</param>
        /// <param name="themeName">The theme file name that is also the folder name of the exported package</param>
        /// <param name="newFolder">The folder of the exported package</param>
        /// <returns></returns>
        public static bool ConvertDMSMFile(string sourceDmsmFile, string targetDmsmFile, string themeName, string newFolder)
        {
            if (string.IsNullOrEmpty(sourceDmsmFile) || string.IsNullOrEmpty(targetDmsmFile))
                return false;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.PreserveWhitespace = true;
            try
            {
                doc.Load(sourceDmsmFile);
            }
            catch (FileNotFoundException)
            {
                return false;
            }

            // Each non-empty fileName text outside the shared-content markers is rebased into the
            // Background folder. Example: "E:\bg\sky.jpg" with theme "Blue" becomes
            // "<folder>\Blue\Background\sky.jpg".
            IEnumerator fileNameIterator = doc.GetElementsByTagName("fileName").GetEnumerator();
            while (fileNameIterator.MoveNext())
            {
                XmlElement fileName = fileNameIterator.Current as XmlElement;
                if (fileName.InnerText.Length > 0 && !fileName.InnerText.Contains(APPDATACONTENT)
                                                 && !fileName.InnerText.Contains(DATACONTENT))
                {
                    string strResourceFile = Path.Combine(newFolder, themeName, BACKGROUND_FOLDER, Path.GetFileName(fileName.InnerText));

                    fileName.InnerText = strResourceFile;
                }
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            XmlWriter writer = XmlWriter.Create(targetDmsmFile, settings);
            try
            {
                doc.Save(writer);
            }
            catch (Exception)
            {
                writer.Close();
                return false;
            }

            writer.Close();
            return true;
        }

        /// <summary>
        /// Copy the files into a new folder
        /// Change the path of the different files if needed
        /// </summary>
        /// <param name="soureThemeFolder">The extracted folder of the .MyTheme file. This includes the dsmd, dsmm, png, and mask files, also background, and custom buttons files</param>
        /// <param name="targetThemesFolder">The user's document folder</param>
        /// <param name="targetThemeName">It's the same as the file name of the main dmsd file, and equals to the new folder name</param>
        /// <returns></returns>
        public static bool ExportThemeFolder(string soureThemeFolder, string targetThemesFolder, string targetThemeName)
        {
            //At least these file names need to be existed in the source folder
            //xxx = file name of the main .dmsd file
            //xxx.dmsd/xxx_chapm.png/xxx_mainm.png/xxx_thmbn.png/xxx_main.dmsm/xxx_chap.dmsm
            if (!ValidateThemeDirectory(soureThemeFolder))
                return false;

            // Source files are looked up by the source folder's own name and written under
            // targetThemeName. Example: a source folder "Blue" exported as "Sea" yields Sea.dmsd,
            // Sea_chapm.png and so on. The converters receive targetThemesFolder and
            // targetThemeName, so every rewritten path points inside newThemeFolder.
            string newThemeFolder = System.IO.Path.Combine(targetThemesFolder, targetThemeName);
            string themeName = System.IO.Path.GetFileNameWithoutExtension(soureThemeFolder);

            // The target folder is emptied and recreated, which is why the File.Copy calls below
            // need no overwrite flag. A false return part-way leaves a partly filled folder
            // behind.
            if (Directory.Exists(newThemeFolder))
            {
                UtilityFunction.RemoveDirectoryReadonly(newThemeFolder);
                Directory.Delete(newThemeFolder, true);
            }
            Directory.CreateDirectory(newThemeFolder);

            //as .dmsd is an .xml file
            //xxx.dmsd --rename--> renamed.dmsd
            if (!ConvertDMSDFile(Path.Combine(soureThemeFolder, themeName + THEME_EXTENSION),
                Path.Combine(newThemeFolder, targetThemeName + THEME_EXTENSION), targetThemeName, targetThemesFolder))
                return false;

            //if the folder "Mask" exists in the source folder, it must be in Theme folder format
            //then copy the content of "Mask" to the new folder
            if (Directory.Exists(Path.Combine(soureThemeFolder, "Mask")) && !UtilityFunction.DirectoryCopy(Path.Combine(soureThemeFolder, "Mask"), Path.Combine(newThemeFolder, "Mask"), true))
                return false;

            //if the folder "Overlays" exists in the source folder, it must be in Theme folder format
            //then copy the content of "Overlays" to the new folder
            if (Directory.Exists(Path.Combine(soureThemeFolder, CUSTOM_BUTTONS_STYLE_FOLDER)) && !UtilityFunction.DirectoryCopy(Path.Combine(soureThemeFolder, CUSTOM_BUTTONS_STYLE_FOLDER), Path.Combine(newThemeFolder, CUSTOM_BUTTONS_STYLE_FOLDER), true))
                return false;

            //xxx_chapm.png
            try
            {
                File.Copy(Path.Combine(soureThemeFolder, string.Format(THEME_CHAPM_PNG_FORMAT, themeName)),
                    Path.Combine(newThemeFolder, string.Format(THEME_CHAPM_PNG_FORMAT, targetThemeName)));
            }
            catch (Exception)
            {
                return false;
            }

            //xxx_mainm.png
            try
            {
                File.Copy(Path.Combine(soureThemeFolder, string.Format(THEME_MAINM_PNG_FORMAT, themeName)),
                    Path.Combine(newThemeFolder, string.Format(THEME_MAINM_PNG_FORMAT, targetThemeName)));
            }
            catch (Exception)
            {
                return false;
            }

            //xxx_thmbn.png
            try
            {
                File.Copy(Path.Combine(soureThemeFolder, string.Format(THEME_THMBN_PNG_FORMAT, themeName)),
                    Path.Combine(newThemeFolder, string.Format(THEME_THMBN_PNG_FORMAT, targetThemeName)));
            }
            catch (Exception)
            {
                return false;
            }

            //as .dmsm is an .xml file
            //xxx_main.dmsm --rename--> renamed_main.dmsm
            if (!ConvertDMSMFile(Path.Combine(soureThemeFolder, string.Format(THEME_MAIN_BGD_FILE_FORMAT, themeName)),
                Path.Combine(newThemeFolder, string.Format(THEME_MAIN_BGD_FILE_FORMAT, targetThemeName)), targetThemeName, targetThemesFolder))
                return false;

            //as .dmsm is an .xml file
            //xxx_chap.dmsm --rename--> renamed_chap.dmsm
            if (!ConvertDMSMFile(Path.Combine(soureThemeFolder, string.Format(THEME_CHAP_BGD_FILE_FORMAT, themeName)),
                Path.Combine(newThemeFolder, string.Format(THEME_CHAP_BGD_FILE_FORMAT, targetThemeName)), targetThemeName, targetThemesFolder))
                return false;

            //if the folder "Background" exists in the source folder, it must be in Theme folder format
    		//then copy the folder "Background" to the new folder
			string sourceBackgroundFolder = Path.Combine(soureThemeFolder, BACKGROUND_FOLDER);
            // The Background folder is optional. Its copy is passed false as the third argument,
            // unlike the Mask and Overlays copies.
            if (Directory.Exists(sourceBackgroundFolder))
            {
                string targetBackgroundFolder = Path.Combine(newThemeFolder, BACKGROUND_FOLDER);
                UtilityFunction.DirectoryCopy(sourceBackgroundFolder, targetBackgroundFolder, false);
            }

            return true;
        }
		#region Application Event Handlers 
        /// <summary>
        /// Returns true only when the app may close at once. With unsaved changes and auto save on,
        /// it saves without asking; with auto save off, it asks Yes/No/Cancel. Cancel keeps the app
        /// open. No closes without saving. Yes, or auto save, starts a save and returns false, and
        /// the exit then happens from SaveProjectCompletedEvent.
        /// </summary>
        public bool CanExitApplication()
        {
            // Check if need to save the project.
            if (DVDProjectManager.Inst.IsProjectChanged)
            {
                bool bAutoSave = EnableAutoSave;
                if (!bAutoSave)
                {
                    MessageBoxResult result = MessageBox.Show(_AppController.GetStringResource("Save_Confirm"), "", MessageBoxButton.YesNoCancel);
                    if (result == MessageBoxResult.Cancel)
                    {
                        return false;
                    }
                    bAutoSave = (result == MessageBoxResult.Yes) ? true : false;
                }

                //After saving completed, notify app.xaml.cs to exit App at the event SaveProjectCompletedEvent -> _ExitAfterSaveProject 
                if (bAutoSave)
                {
                    StopAutoSave();
                    // If an auto save is in flight, a one-second timer polls until the completion
                    // handler clears _IsAutoSaving, and only then starts the final save. Example:
                    // an auto save that finishes 2.5 s later is followed by the exit save on the
                    // third tick.
                    if (_IsAutoSaving)
                    {
                        DispatcherTimer timer = new DispatcherTimer();
                        timer.Interval = new TimeSpan(0, 0, 1);
                        timer.Tick += (object s, EventArgs a) =>
                        {
                            if (!_IsAutoSaving)
                            {
                                timer.Stop();
                                _ExitAfterSaveProject = true;
                                SaveProject();
                            }
                        };
                        timer.Start();
                    }
                    else
                    {
                        _ExitAfterSaveProject = true;
                        // When no path is known, SaveProject opens Save As; cancelling that dialog
                        // starts no save, so the application does not exit.
                        SaveProject();
                    }
                    return false;
                }
            }
            _AppController.NotifyExitingApplication();
            return _AppController.CanExitApplication();
        }

        public bool IsBlockingSleep
        {
            get
            {
                // These members pass sleep, screen-saver and suspend/resume handling straight
                // through to the controller.
                return _AppController.IsBlockingSleep;
            }
        }

       public void OnSuspending()
        {
		    _AppController.OnSuspending();
        }

        public void OnOperationSystemResumed()
        {
            _AppController.OnOperationSystemResumed();
        }

        public bool IsScreenSaverAllowed
        {
            get
            {
                return _AppController.IsScreenSaverAllowed;
            }
        }
        #endregion

        #region Fame event handlers

        public void OnAppWndLoaded()
        {
            // The proxy window handle is registered with the manager first. lastSavedPath is then
            // taken from the last work page's project, so Save can write there without a dialog.
            DVDProjectManager.Inst.SetProxyHWND();

			DVDMakerViewModelBase viewModel = _AppController.ViewManager.GetViewModel(_AppController.LastWorkPageView) as DVDMakerViewModelBase;
			if(viewModel != null && !string.IsNullOrEmpty(viewModel.ProjectFileName))
			{
				lastSavedPath = viewModel.ProjectFileName;
				_AppController.LastOpenedOrSavedProject = lastSavedPath;
			}
			
			_AppController.NotifyAppWndLoaded();
		}
		#endregion

        /// <summary>
        /// Custom message number whose parameters are passed unchanged to the DVD menu editor's
        /// mouse handling.
        /// </summary>
        private const uint WM_MOUSE_NOTIFY = 1194;

        /// <summary>
        /// Three routes: the mouse message goes to the menu editor, WM_COPYDATA from another
        /// process carries a project or transfer file path, and every other message goes to the
        /// project manager's proxy handler.
        /// </summary>
        public void WndProc(uint msg, IntPtr wParam, IntPtr lParam)
        {
            switch (msg)
            {
                case WM_MOUSE_NOTIFY:
                    _AppController.NotifyDVDMenuEditorMouseEvent(wParam, lParam);
                    break;

                case Win32Constants.WM_COPYDATA:
                    {
                        //must prevent WM_COPYDATA  to be  processed when busy  (  export opened project in  mydvd, mydvd is in make menus etc. )
                        if (_AppController.IsAppBusyNow())
                        {
                            break;
                        }

                        // The payload is read as a string path through the marshalled
                        // COPYDATASTRUCT; only its extension decides the route.
                        Win32Constants.COPYDATASTRUCT cds = (Win32Constants.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, typeof(Win32Constants.COPYDATASTRUCT));
                        string commandLineArgument = cds.lpData;
                        string fileExt = System.IO.Path.GetExtension(commandLineArgument);

                        // The match is a case-insensitive IndexOf on the extension, so ".mydvd" in
                        // lower case matches here as well.
                        if (fileExt.IndexOf(".MyDVD", StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            TransferCommandLineProjectFileName = commandLineArgument;
                            OpenProjectCommand.Execute(null);
                        }
                        else if (fileExt.IndexOf(".xml") >= 0)
                        {
                            // With true as the second argument, ParseTransferNode also stores the
                            // transfer on the current page view model, which the lines below read
                            // back from TransferVideoFromCommandLine.
                            object result = ParseTransferNode(commandLineArgument, true);

                            if (result != null)
                            {
                                DVDMakerViewModelBase viewmodel = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
                                TitleTransfer titleTransfer = viewmodel.TransferVideoFromCommandLine as TitleTransfer;

                                MyDVDProjectType toProjectType = viewmodel.GetDiscTypeFromTransferString(titleTransfer.Project.DiscFormat);
                                if (titleTransfer.TransferToNewProject())
                                {
                                    NewProjectCommand.Execute(toProjectType);
                                    //Must wait opening new project completed, switching to advanced project will be leave to project creation. IsSwitchUI will try to open advanced view by new project settings
                                    break;
                                }

                                // Example: a composed "C:\P\Trip" becomes "C:\P\Trip.MyDVD". The
                                // project is opened only if it differs from the current file and
                                // exists on disk; otherwise the title goes into the current
                                // project.
                                string fullPath = titleTransfer.ComposeFullProjectFileName();
                                if (!Path.HasExtension(fullPath)) //project old the title without .mydvd prefix
                                    fullPath = Path.ChangeExtension(fullPath, ".MyDVD");
                                if (!string.IsNullOrEmpty(fullPath) && fullPath != viewmodel.ProjectFileName && File.Exists(fullPath))
                                {
                                    TransferCommandLineProjectFileName = fullPath;
                                    OpenProjectCommand.Execute(null);
                                }
                                else
                                {
                                    if (_AppController.CurrentWorkPageView == ViewMode.MagicDVD)
                                    {
                                        viewmodel.SwitchWorkView(false, true);
                                    }

                                    // When the disc types match, the Advanced page's menu tree is
                                    // shown if hidden, and the transfer is reassigned with
                                    // WaitForSelectNode set so the title is added once a node is
                                    // selected.
                                    if (DVDProjectManager.Inst.ProjectType == toProjectType)
                                    {
                                        AdvancedDVDMakerViewModel advanced_dvdVM = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as AdvancedDVDMakerViewModel;
                                        if (advanced_dvdVM != null)
                                        {
                                            if (!advanced_dvdVM.ShowMenuTreeView)
                                            {
                                                UserControl currentView = _AppController.ViewManager.GetView(_AppController.CurrentWorkPageView) as UserControl;
                                                if (currentView != null)
                                                {
                                                    RoutedUICommand commands = currentView.TryFindResource("ToggleShowmenuTreeCommand") as RoutedUICommand;
                                                    if (commands != null)
                                                    {
                                                        commands.Execute(null, currentView);
                                                    }
                                                }
                                            }
                                            titleTransfer.WaitForSelectNode = true;
                                            advanced_dvdVM.TransferVideoFromCommandLine = null;
                                            advanced_dvdVM.TransferVideoFromCommandLine = titleTransfer;
                                        }
                                    }
                                    else
                                    {
                                        //Do not  allow different disc structure ( such as advanced (dvd) vs magic (mvd) ,  open to a new project for transfering if disc type does not match.. 
                                        titleTransfer.Project.IsNew = "true";
                                        NewProjectCommand.Execute(toProjectType);
                                        //Must wait opening new project completed, switching to advanced project will be leave to project creation. IsSwitchUI will try to open advanced view by new project settings
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    }
                default:   
                    // Every message not handled above goes to the project manager.
                    DVDProjectManager.Inst.HandleProxyEvent(msg, wParam, lParam);
                    break;
            }
        }

        #region Auto save
        /// <summary>
        /// Saves without disabling the window or changing lastSavedPath or the title. The tick sets
        /// _IsAutoSaving first so the completion handler takes the quiet path.
        /// </summary>
        public void AutoSaveProject(string path)
        {
            DVDProjectManager.Inst.SaveProject(path);
        }

        /// <summary>
        /// Created on the first StartAutoSave and reused after that; StopAutoSave and PauseAutoSave
        /// never discard it.
        /// </summary>
        private DispatcherTimer _AutoSaveTimer;
        private bool _IsAutoSaving = false;
        private bool _PauseAutoSave = false;
   
        public void StopAutoSave()
        {
            if (_AutoSaveTimer != null)
                _AutoSaveTimer.Stop();
        }
        /// <summary>
        /// Pausing only sets a flag: the timer keeps ticking and each tick skips its save. Pausing
        /// before the timer exists does nothing. StartAutoSave clears the flag.
        /// </summary>
        public void PauseAutoSave()
        {
            if (_AutoSaveTimer != null && !_PauseAutoSave)
                _PauseAutoSave = true;
        }

        public void StartAutoSave()
        {
            // Nothing starts until a project is loaded.
            if (DVDProjectManager.Inst.ProjectDataObj == null) 
                return;

            if (_AutoSaveTimer == null)
            {
                _AutoSaveTimer = new DispatcherTimer();
                _AutoSaveTimer.Interval = new TimeSpan(0, 0, 30);   //30 seconds
                _AutoSaveTimer.Tick += (object s, EventArgs a) =>
                {
                    // A tick saves only when no auto save is pending, the project has changes and
                    // saving is not paused. Example: a change at 5 s is saved on the 30 s tick; if
                    // that save has not completed by the 60 s tick, that tick is skipped.
                    if (!_IsAutoSaving && DVDProjectManager.Inst.IsProjectChanged && !_PauseAutoSave)
                    {
                        string strFilePath = (_AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase).ProjectFileName;

                        _IsAutoSaving = true;                        
                        AutoSaveProject(strFilePath);
                    }  
                };
                _AutoSaveTimer.Start();
            }
            else
                _AutoSaveTimer.Start();
            // The pause flag is cleared after the timer restarts, so a resume also ends any
            // earlier PauseAutoSave.
            if (_PauseAutoSave) _PauseAutoSave = false;
        }

        /// <summary>
        /// With auto save on, the timer is stopped, the UI thread sleeps 50 ms and the project is
        /// saved synchronously under a wait cursor; the method then returns true. With auto save
        /// off it returns false and does not save. The timer is not restarted here.
        /// </summary>
        public bool NeedSaveProjectBeforeOpenOrNewProject()
        {
            bool bHasSavedProject = false;
            if (EnableAutoSave)
            {
                System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;

                if (_bEnableAutoSave)
                {
                    StopAutoSave();
                    System.Threading.Thread.Sleep(50);
                }
                
                string strFilePath = (_AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase).ProjectFileName;
                DVDProjectManager.Inst.SaveProjecSync(strFilePath);
                bHasSavedProject = true;

                System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            }
            return bHasSavedProject;
        }

        #endregion

		public void AddRecentToLast(MenuItem item)
		{
			// Duplicates are matched by the Tag path string. The loop breaks right after Remove
			// because changing an ObservableCollection during foreach makes the next MoveNext
			// throw.
			foreach(MenuItem menuItem in _openRecentItems)
			{
				if((string)menuItem.Tag == (string)item.Tag)
				{
					_openRecentItems.Remove(menuItem);
					break;
				}
			}

			// At four items, index 3 is dropped before appending. Example: [A,B,C,D] plus E gives
			// [A,B,C,E].
			if(_openRecentItems.Count == 4)
				_openRecentItems.RemoveAt(3);

			OpenRecentItems.Add(item);			
		}

		public void AddRecent(MenuItem item)
		{
			foreach(MenuItem menuItem in _openRecentItems)
			{
				if((string)menuItem.Tag == (string)item.Tag)
				{
					_openRecentItems.Remove(menuItem);
					break;
				}
			}

			// Same dedupe and cap, then insert at the front. Example: [A,B,C,D] plus E gives
			// [E,A,B,C]; [A,B,C,D] plus C gives [C,A,B,D].
			if(_openRecentItems.Count == 4)
				_openRecentItems.RemoveAt(3);

			OpenRecentItems.Insert(0, item);
		}

		private const string TEMP_FOLDER_NAME = "MyDVD_Temp";
		private const string CACHE_FILE = "UserCache.xml";

		/// <summary>
		/// Resolves to "%TEMP%\MyDVD_Temp\UserCache.xml".
		/// </summary>
		private string UserCacheFilePath
		{
			get
			{
				string tempFolder = Path.Combine(System.IO.Path.GetTempPath(), TEMP_FOLDER_NAME);
				return Path.Combine(tempFolder, CACHE_FILE);
			}
		}

		private XmlNode GetTemplateDesignerRecentFileNode()
		{
			// The cache document is loaded once and kept. A missing file starts an empty document;
			// a malformed file makes Load throw to the caller.
			if(_UserCacheDoc == null)
			{
				_UserCacheDoc = new XmlDocument();
				if(File.Exists(UserCacheFilePath))
				{
					_UserCacheDoc.Load(UserCacheFilePath);
				}
			}

			// Ensures the UserCache root and its TemplateDesignerRecentFileNode child exist,
			// creating them in memory only; nothing is written until SaveRecent.
			XmlNode cacheNode = _UserCacheDoc.SelectSingleNode("UserCache");
			if(cacheNode == null)
			{
				cacheNode = _UserCacheDoc.CreateElement("UserCache");
				_UserCacheDoc.AppendChild(cacheNode);
			}

			if(cacheNode == null)
				return null;

			XmlNode recentFileNode = cacheNode.SelectSingleNode("TemplateDesignerRecentFileNode");
			if(recentFileNode == null)
			{
				recentFileNode = _UserCacheDoc.CreateElement("TemplateDesignerRecentFileNode");
				cacheNode.AppendChild(recentFileNode);
			}

			return recentFileNode;
		}

		public void LoadRecent(RoutedEventHandler clickHandler)
		{
			if(_openRecentItems == null)
				return;

			XmlNode recentFileNode = GetTemplateDesignerRecentFileNode();
			if(recentFileNode == null)
				return;

			// The explicit cast requires every child to be an element. Entries whose file no
			// longer exists are skipped.
			OpenRecentItems.Clear();
			foreach(XmlNode node in recentFileNode.ChildNodes)
			{
				XmlElement recentFile = (XmlElement)node;
				if(recentFile == null)
					continue;

				string themePath = recentFile.GetAttribute("FilePath");
				if(!File.Exists(themePath))
					continue;

				MenuItem item = new MenuItem();
				item.Header = Path.GetFileName(themePath);
				item.Tag = themePath;
				item.Click += clickHandler;
				// Because AddRecentToLast keeps the cap, loading more than four files keeps the
				// first three plus the last. Example: A,B,C,D,E loads as [A,B,C,E].
				AddRecentToLast(item);
			}
		}

		public void SaveRecent()
		{
			if(_openRecentItems == null)
				return;

			XmlNode recentFileNode = GetTemplateDesignerRecentFileNode();
			if(recentFileNode == null || _UserCacheDoc == null)
				return;

			// RemoveAll also clears the node's attributes. The list is then written back in its
			// current order as RecentFile elements.
			recentFileNode.RemoveAll();
			
			foreach(MenuItem item in _openRecentItems)
			{
				XmlElement recentFile = _UserCacheDoc.CreateElement("RecentFile");
				recentFile.SetAttribute("FilePath", (string)item.Tag);
				recentFileNode.AppendChild(recentFile);
			}

			if(_UserCacheDoc != null)
			{
				_UserCacheDoc.Save(UserCacheFilePath);
			}
		}

		public void NotifyDeviceChanged(bool bDeviceArrived, char driveLetter)
		{
			_AppController.NotifyDeviceChangedEvent(bDeviceArrived, driveLetter);
		}

        /// <summary>
        /// One-shot handoff from WndProc to OpenProjectCommand, which uses it in place of the file
        /// dialog and then clears it.
        /// </summary>
        private string TransferCommandLineProjectFileName
        {
            get;
            set;
        }

        private XmlDocument _UserCacheDoc = null;
        public object ParseTransferNode(string transferFile, bool bSetResultToVM = true)
        {
            // Waits, with no time limit, until the transfer file can be opened. The sending
            // application may still hold it open while writing. A missing or inaccessible file
            // ends the wait and yields null.
            bool blockingRead = true;
            while (blockingRead)
            {
                try
                {
                    // The probe only checks that the file can be opened for shared read, then
                    // closes it. A sharing violation, which File.Open raises as an IOException,
                    // lands in the general catch and is retried every second.
                    FileStream readFileStream = File.Open(transferFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    readFileStream.Close();
                    blockingRead = false;
                }
                catch (FileNotFoundException)
                {
                    return null;
                }
                catch (DirectoryNotFoundException)
                {
                    return null;
                }
                catch (UnauthorizedAccessException)
                {
                    return null;
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Debug.WriteLine("Error of reading transfer file : " + ex.Message);
                    System.Threading.Thread.Sleep(1000);
                }
            }

            object result = null;
            // A result that is not a TitleTransfer becomes null. Only a non-null transfer is
            // stored on the view model, but the result is returned either way.
            TitleTransfer commonTitileTransfer = TransferPackage.TransferPackageHelper.Deserialization<TitleTransfer>(transferFile) as TitleTransfer;
            if (commonTitileTransfer != null && bSetResultToVM)
            {
                DVDMakerViewModelBase viewModel = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
                viewModel.TransferVideoFromCommandLine = commonTitileTransfer;
            }
            result = commonTitileTransfer;
            return result;
        }
    }
}
