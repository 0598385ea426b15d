/*
 * Backs the simplified project page. It owns a movie list view model and a theme selection view
 * model, listens to project events from the application controller and DVDProjectManager.Inst, and
 * keeps the project type label, disc type, volume name and selected theme in step with the loaded
 * project. On first window load it creates or opens a project and disables the app window until a
 * completion handler enables it again. SetupNotifications(true/false) attaches or detaches the
 * handlers, and SwitchWorkView uses it to hand event handling and page state to the advanced maker
 * view model. Theme picks flow from the selection control to ChangeDVDTheme, and project reloads
 * flow back through UpdateThemeSelection.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using Cyrofen.MyDVDApp.Commands;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.Utility;
using Cyrofen.MyDVDApp.Utility.General;
using Cyrofen.MyDVDApp.Utility.General.TransferPackage;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class MagicDVDMakerViewModel : DVDMakerViewModelBase
    {
        #region Const

        #endregion
      
        #region Field
              
        /// <summary>
        /// Created lazily by the DraggableMovieCtrlVM getter. PrepareBurning, SwitchWorkView and
        /// PreviewDVDProject use this field directly, so that getter must have run first.
        /// SetupNotifications skips the field while it is null.
        /// </summary>
        private DraggableMovieListControlViewModel _DraggableMovieCtrlVM = null;
        /// <summary>
        /// Assigned from outside through ThemeSelectionCtrlVM. UpdateThemeSelection,
        /// OnThemeSelectedChanged and OnNewProjectCompleted dereference it, so it must be set
        /// before project events arrive.
        /// </summary>
        private ThemeSelectionControlViewModel _ThemeSelectionCtrlVM = null;

        #endregion

        #region Property

        /// <summary>
        /// Builds the list view model on first read with the shared application controller, then
        /// returns that same instance on every later read.
        /// </summary>
        public DraggableMovieListControlViewModel DraggableMovieCtrlVM
        {
            get
            {
                if (null == _DraggableMovieCtrlVM)
                {
                    _DraggableMovieCtrlVM = new DraggableMovieListControlViewModel(_AppController);
                }

                return _DraggableMovieCtrlVM;
            }
        }

        public ThemeSelectionControlViewModel ThemeSelectionCtrlVM
        {
            get
            {
                return _ThemeSelectionCtrlVM;
            }
            // Subscribes OnThemeSelectedChanged on the assigned instance, so a theme chosen in
            // that control is applied to the loaded project.
            set
            {
                _ThemeSelectionCtrlVM = value;
                _ThemeSelectionCtrlVM.ThemeSelectedEvent += OnThemeSelectedChanged;
            }
        }


        #endregion
        
        #region Constructor

        /// <summary>
        /// Attaches handlers at once. The project bootstrap is deferred to AppWndLoadedEvent and is
        /// registered only when no project data exists yet, so a view model built after a project
        /// is loaded skips it.
        /// </summary>
        public MagicDVDMakerViewModel(IApplicationController appController)
            : base(appController)
        {
            SetupNotifications();

            if (DVDProjectManager.Inst.ProjectDataObj == null)
            {
                _AppController.AppWndLoadedEvent += (sender, e) =>
                {
                    // Only the page that was last in use starts the project, so the bootstrap does
                    // nothing when the app reopens on another page.
                    if (_AppController.LastWorkPageView == ViewMode.MagicDVD)
                    {
                        // Disables the window while the project is created or opened.
                        // OnNewProjectCompleted and OnProjectReloaded call EnableAppWnd(true,
                        // true, false) to undo this.
                        _AppController.EnableAppWnd(false, false, true);

                        DVDMakerViewModelBase advanceVM = _AppController.ViewManager.GetViewModel(ViewMode.AdvancedDVDMaker) as DVDMakerViewModelBase;
                        
                        if (null != advanceVM)
                        {
                            // Detaches the advanced view model's notifications so that this page
                            // handles the project events that follow.
                            advanceVM.SetupNotifications(false);
                        }

                        if (IsOpenProjectFromCommandLine)
                        {
                            // A command-line transfer that is not a TitleTransfer leaves this null
                            // and falls through to opening ProjectFileName directly.
                            TitleTransfer title_transfer = null;
                            if (null != TransferVideoFromCommandLine)
                            {
                                title_transfer = TransferVideoFromCommandLine as TitleTransfer;
                            }

                            string full_project_file_name = string.Empty;
                            if (null != title_transfer)
                            {
                                // When the transfer targets an existing project, the file is
                                // resolved in this order: the composed path, then the last opened
                                // or saved project, then empty. For example, if the composed path
                                // is missing and the last project exists, the last project opens.
                                if (!title_transfer.TransferToNewProject())
                                {
                                    full_project_file_name = title_transfer.ComposeFullProjectFileName();

                                    if (string.IsNullOrEmpty(full_project_file_name)
                                        || !System.IO.File.Exists(full_project_file_name))
                                    {
                                        full_project_file_name = _AppController.LastOpenedOrSavedProject;
                                    }

                                    if (!System.IO.File.Exists(full_project_file_name))
                                    {
                                        full_project_file_name = string.Empty;
                                    }
                                }

                                // Empty here means either a new project was requested or no
                                // candidate file exists. The new project takes its disc type from
                                // the transfer's DiscFormat string, plus the default theme folder,
                                // theme and aspect ratio.
                                if (string.IsNullOrEmpty(full_project_file_name))
                                {
                                    DVDProjectManager.Inst.NewProjectAsync(GetDiscTypeFromTransferString(title_transfer.Project.DiscFormat),
                                        UtilityFunction.CominbeDVDThemePathFromAppRoot(_AppController.AppRootPath, _AppController.DefaultProjectAspectIs16x9, null),
                                        _AppController.DefaultProjectTheme,
                                        _AppController.DefaultProjectAspectIs16x9);
                                }
                                else
                                {
                                    /// Open project directly.
                                    ProjectFileName = full_project_file_name;
                                    DVDProjectManager.Inst.OpenProject(ProjectFileName, true);
                                }
                                // Cleared so the command-line open runs only once. The branch for
                                // a transfer that is not a TitleTransfer leaves the flag set.
                                IsOpenProjectFromCommandLine = false;
                            }
                            else
                            {
                                DVDProjectManager.Inst.OpenProject(ProjectFileName, true);
                            }
                        }
                        else
                        {
                            // Normal start: a new project of the last used type, with the default
                            // theme folder, theme and aspect ratio.
                            DVDProjectManager.Inst.NewProjectAsync(_AppController.LastProjectType,
                                UtilityFunction.CominbeDVDThemePathFromAppRoot(_AppController.AppRootPath, _AppController.DefaultProjectAspectIs16x9, null),
                                _AppController.DefaultProjectTheme,
                                _AppController.DefaultProjectAspectIs16x9);
                        }

                        // Runs the callback registered through SetAppLoadedForCommandLineAction
                        // once the window has loaded, but only when a command-line project folder
                        // is set.
                        if (!string.IsNullOrEmpty(ProjectFolderFromCommandLine))
                        {
                            if (AppLoadedForCommandLineAction != null)
                            {
                                AppLoadedForCommandLineAction();
                            }
                            // It depends on the view change in UI thread. it says this app is loaded. 
                            advanceVM.ProjectFolderFromCommandLine = string.Empty; // execute once.

                        }

                    }
                };
            }
        }

        /// <summary>
        /// Stores the callback that the window-loaded handler in the constructor invokes. Calling
        /// this again replaces the earlier callback.
        /// </summary>
        public void SetAppLoadedForCommandLineAction(Action action)
        {
            AppLoadedForCommandLineAction = action;
        }

        #endregion

        #region Event

        /// <summary>
        /// Applies a newly picked theme only when a project is loaded and the picked item's name
        /// differs from the project's current theme, so reselecting the current theme does nothing.
        /// The window stays disabled until OnApplyThemeCompleted enables it again.
        /// </summary>
        private void OnThemeSelectedChanged(string themePath)
        {
            if (DVDProjectManager.Inst.ProjectDataObj != null )
            {
                if(DVDProjectManager.Inst.GetThemeFromProject().CompareTo(_ThemeSelectionCtrlVM.SelectedThemeItem.ThemeStyleName) != 0)
                {
                    _AppController.EnableAppWnd(false, false, true);
                    ChangeDVDTheme(DVDProjectManager.Inst.ProjectDataObj, themePath);
                }
            }
        }
        #endregion  

        #region Delegate   

        /// <summary>
        /// Syncs the page with a reloaded project: theme selection first, then the type label and
        /// disc type. A known ProjectDiscType is mapped through DiscCapacities. UNKNOWN falls back
        /// to the second DiscTypes entry for DVD and AVCHD, and to the first for Blu-ray and Ultra
        /// HD Blu-ray, so DiscTypes needs at least two entries in the DVD and AVCHD cases.
        /// </summary>
        private void OnProjectReloaded()
        {
            UpdateThemeSelection();
            ObservableCollection<string> discTypes = DiscSpaceIndicatorCtrlVM.DiscTypes;

            switch (DVDProjectManager.Inst.ProjectType)
            {
                case MyDVDProjectType.AVCHDProject:
                    // Unlike OnNewProjectCompleted, no trailing colon is added to the label here.
                    ProjectTypeLabel = _AppController.GetStringResource("Label_Of_AVCHD") + _AppController.GetStringResource("Label_Of_Video");
                    DiscSpaceIndicatorCtrlVM.SelectedDiscType = DVDProjectManager.Inst.ProjectDiscType != DiscType.UNKNOWN
                        ? DiscSpaceIndicatorCtrlVM.DiscCapacities[DVDProjectManager.Inst.ProjectDiscType] : discTypes[1];
                    break;

                case MyDVDProjectType.BlurayProject:
                    ProjectTypeLabel = _AppController.GetStringResource("Label_Of_Bluray") + _AppController.GetStringResource("Label_Of_Video");
                    DiscSpaceIndicatorCtrlVM.SelectedDiscType = DVDProjectManager.Inst.ProjectDiscType != DiscType.UNKNOWN
                        ? DiscSpaceIndicatorCtrlVM.DiscCapacities[DVDProjectManager.Inst.ProjectDiscType] : discTypes.FirstOrDefault();
                    break;

                case MyDVDProjectType.UltraHDBlurayProject:
                    ProjectTypeLabel = _AppController.GetStringResource("Label_Of_UltraHDBluray") + _AppController.GetStringResource("Label_Of_Video");
                    DiscSpaceIndicatorCtrlVM.SelectedDiscType = DVDProjectManager.Inst.ProjectDiscType != DiscType.UNKNOWN
                        ? DiscSpaceIndicatorCtrlVM.DiscCapacities[DVDProjectManager.Inst.ProjectDiscType] : discTypes.FirstOrDefault();
                    break;
                    
                case MyDVDProjectType.DVDProject:
                // Any project type not listed is labelled and sized as a DVD.
                default:
                    ProjectTypeLabel = _AppController.GetStringResource("Label_Of_DVD") + _AppController.GetStringResource("Label_Of_Video");
                    DiscSpaceIndicatorCtrlVM.SelectedDiscType = DVDProjectManager.Inst.ProjectDiscType != DiscType.UNKNOWN
                            ? DiscSpaceIndicatorCtrlVM.DiscCapacities[DVDProjectManager.Inst.ProjectDiscType] : discTypes[1];
                    break;
            }            

            // The title list is flagged as changed only when the reloaded project already holds
            // movies.
            if (DraggableMovieCtrlVM.MovieContainerList.Count > 0)
            {
                DraggableMovieCtrlVM.IsTitleListChanged = true;
            }

            // Raises change notification for DiscVolumeName without assigning it, so bindings
            // reread the value after the reload.
            OnPropertyChanged("DiscVolumeName");
            _AppController.EnableAppWnd(true, true, false);
        }

        /// <summary>
        /// Brings the theme control in line with the project's theme. If the project's menu style
        /// matches the control's style, only the selected item changes, and only when its name
        /// differs. Otherwise the style is switched and the item is chosen while
        /// OnThemeSelectedChanged is detached, so the sync cannot start ChangeDVDTheme. Returns
        /// early while the control has no theme list.
        /// </summary>
        public void UpdateThemeSelection()
        {
            if (_ThemeSelectionCtrlVM.ThemeList == null)
                return;

            UEMenuStyle themeMenuStyle = CheckMenuStyleByName(DVDProjectManager.Inst.GetThemeFromProject());
            if (themeMenuStyle == _ThemeSelectionCtrlVM.SelectedMenutStyleValue)
            {
                string themeName = DVDProjectManager.Inst.GetThemeFromProject();
                // An empty project theme name falls back to the label of the menu template that
                // the root menu references.
                if ((themeName == null) || (themeName.Length == 0))
                {
                    DSProjectData.IDSMenu rootMenu = DVDProjectManager.Inst.GetRootMenu() as DSProjectData.IDSMenu;
                    DSProjectData.IDSMenu Menu = DVDProjectManager.Inst.FindObjectByID(rootMenu.TemplateID) as DSProjectData.IDSMenu;
                    themeName = Menu.Label;
                }

                if (_ThemeSelectionCtrlVM.SelectedThemeItem == null ||
                    themeName.CompareTo(_ThemeSelectionCtrlVM.SelectedThemeItem.ThemeStyleName) != 0)
                {
                    // Scans the whole list, so if several items share the name, the last one is
                    // selected.
                    foreach (UEDVDThemeItem themeItem in _ThemeSelectionCtrlVM.ThemeList)
                        if (themeItem.ThemeStyleName.CompareTo(themeName) == 0)
                            _ThemeSelectionCtrlVM.SelectedThemeItem = themeItem;
                }
            }
            else
            {
                // set these when chaning the MenuStyle
                _ThemeSelectionCtrlVM.ThemeSelectedEvent -= OnThemeSelectedChanged;
                _ThemeSelectionCtrlVM.SelectedMenutStyleValue = themeMenuStyle;
                // get current project theme & default theme
                foreach (UEDVDThemeItem themeItem in _ThemeSelectionCtrlVM.ThemeList)
                    if (themeItem.ThemeStyleName.CompareTo(DVDProjectManager.Inst.GetThemeFromProject()) == 0)
                        _ThemeSelectionCtrlVM.SelectedThemeItem = themeItem;
                // Reattached after the selection is set, so later user picks are applied again.
                _ThemeSelectionCtrlVM.ThemeSelectedEvent += OnThemeSelectedChanged;
            }
        }

        /// <summary>
        /// Clears the movie list, then tells the controller the project changed.
        /// </summary>
        private void OnProjectClosed()
        {
            DraggableMovieCtrlVM.Reset();
            _AppController.NotifyProjectChanged(); ;
        }

        /// <summary>
        /// Only enables the window that OnThemeSelectedChanged disabled. wParam and lParam are
        /// ignored.
        /// </summary>
        private void OnApplyThemeCompleted(IntPtr wParam, IntPtr lParam)
        {
            //do not reload theme list. we must be in the same theme style, and the thumbnail images have already been loaded
            _AppController.EnableAppWnd(true, true, false);
        }

        /// <summary>
        /// Fills in defaults for a freshly created project: a type-specific default volume name and
        /// a label ending in ':'. It selects the second DiscTypes entry for DVD and AVCHD or the
        /// first for Blu-ray and Ultra HD Blu-ray, then the project's default theme item. Finally
        /// it enables the window that was disabled before creation.
        /// </summary>
        private void OnNewProjectCompleted(IntPtr wParam, IntPtr lParam)
        {
            ObservableCollection<string> discTypes = DiscSpaceIndicatorCtrlVM.DiscTypes;

            switch (DVDProjectManager.Inst.ProjectType)
            {
                case MyDVDProjectType.AVCHDProject:
                    {
                        DiscVolumeName = _AppController.GetStringResource("Default_AVCHD_Title");
                        ProjectTypeLabel = _AppController.GetStringResource("Label_Of_AVCHD") + _AppController.GetStringResource("Label_Of_Video") + ":";
                        DiscSpaceIndicatorCtrlVM.SelectedDiscType = discTypes[1];
                        break;
                    }
                case MyDVDProjectType.BlurayProject:
                    {
                        DiscVolumeName = _AppController.GetStringResource("Default_BD_Title");
                        ProjectTypeLabel = _AppController.GetStringResource("Label_Of_Bluray") + _AppController.GetStringResource("Label_Of_Video") + ":";
                        DiscSpaceIndicatorCtrlVM.SelectedDiscType = discTypes.FirstOrDefault();
                        break;
                    }
                case MyDVDProjectType.UltraHDBlurayProject:
                    {
                        DiscVolumeName = _AppController.GetStringResource("Default_UHDBD_Title");
                        ProjectTypeLabel = _AppController.GetStringResource("Label_Of_UltraHDBluray") + _AppController.GetStringResource("Label_Of_Video") + ":";
                        DiscSpaceIndicatorCtrlVM.SelectedDiscType = discTypes.FirstOrDefault();
                        break;
                    }
                case MyDVDProjectType.DVDProject:                
                default:
                    {
                        DiscVolumeName = _AppController.GetStringResource("Default_DVD_Title");
                        ProjectTypeLabel = _AppController.GetStringResource("Label_Of_DVD") + _AppController.GetStringResource("Label_Of_Video") + ":";
                        DiscSpaceIndicatorCtrlVM.SelectedDiscType = discTypes[1];
                        break; 
                    }
            }

            _ThemeSelectionCtrlVM.SelectedThemeItem = DVDProjectManager.Inst.ProjectDefaultThemeItem;
            _AppController.EnableAppWnd(true, true, false);
        }

        /// <summary>
        /// Prepares the movie list with argument 2 before the base class continues with burning.
        /// This needs the DraggableMovieCtrlVM getter to have run.
        /// </summary>
        internal override void PrepareBurning()
        {
            _DraggableMovieCtrlVM.PrepareProjectForBurnOrPreviewOr2AdvancedMode(2);
            base.PrepareBurning();
        }

        /// <summary>
        /// Moves the current project to the advanced maker page, and does nothing when
        /// BeforeSwitchWorkViewDelegate is null. A false answer from the delegate drops any pending
        /// command-line transfer. The switch goes ahead if the answer is true or inSilent is set,
        /// and a silent switch skips preparing the movie list with argument 3.
        /// </summary>
        public override void SwitchWorkView(bool inSilent, bool needRefreshMenuTree)
        {
            // Marks the project changed before asking, whichever way the answer goes.
            DVDProjectManager.Inst.SetProjectChanged();
            if (BeforeSwitchWorkViewDelegate != null)
            {
                bool switchWorkView = BeforeSwitchWorkViewDelegate();
                if (!switchWorkView) { TransferVideoFromCommandLine = null; }
                if (inSilent || switchWorkView)
                {
                    if (!inSilent)
                    {
                        _DraggableMovieCtrlVM.PrepareProjectForBurnOrPreviewOr2AdvancedMode(3);
                    } 
                    // This page detaches and the advanced page attaches, so project events go to
                    // the advanced page from here on.
                    SetupNotifications(false);
                    _AppController.SwitchView(ViewMode.AdvancedDVDMaker);
                    // CurrentWorkPageView is read after SwitchView, so this fetches the view model
                    // of the page just switched to.
                    DVDMakerViewModelBase advanceVM = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as DVDMakerViewModelBase;
                    if (null != advanceVM)
                    {
                        advanceVM.SetupNotifications();

                        advanceVM.DiscVolumeName = DiscVolumeName;
                        if (ProjectTypeLabel != null)
                        {
                            // Labels built in OnNewProjectCompleted end in ':', and the colon
                            // becomes a space; for example, a label 'AB:' becomes 'AB '.
                            advanceVM.ProjectTypeLabel = ProjectTypeLabel.Replace(':', ' ');
                        }

                        // The advanced page rebuilds its disc type list before it takes over this
                        // page's selected disc type.
                        advanceVM.DiscSpaceIndicatorCtrlVM.RefreshDiscTypes();
                        advanceVM.DiscSpaceIndicatorCtrlVM.SelectedDiscType = DiscSpaceIndicatorCtrlVM.SelectedDiscType;

                        advanceVM.ProjectFileName = ProjectFileName;
                        
                        // Hands the pending command-line transfer to the advanced page and clears
                        // it here, so only that page processes it.
                        advanceVM.TransferVideoFromCommandLine = TransferVideoFromCommandLine;
                        TransferVideoFromCommandLine = null;

                        // The cast assumes the view model of the switched-to page is an
                        // AdvancedDVDMakerViewModel.
                        if (needRefreshMenuTree) ((AdvancedDVDMakerViewModel)advanceVM).ReloadDVDMenuTree();
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the movie list with argument 1, then previews the project with the current
        /// play-motion setting. Like PrepareBurning, this needs the list view model to exist.
        /// </summary>
        public override void PreviewDVDProject()
        {
            _DraggableMovieCtrlVM.PrepareProjectForBurnOrPreviewOr2AdvancedMode(1);
            PreviewDVDProject(DVDProjectManager.Inst.ProjectDataObj, EnablePlayMotion);
        }
        #endregion
        #region Method
        /// <summary>
        /// Attaches (true) or detaches (false) the base handlers, the controller's reload and close
        /// events, the project manager's theme and new-project completion events, and the child
        /// view models' handlers. Children are null-checked because the movie list is created
        /// lazily and the theme control is assigned later. Two calls with true in a row subscribe
        /// each handler twice, since C# events keep duplicate subscriptions.
        /// </summary>
        public override void SetupNotifications(bool bAttach = true)
        {
            base.SetupNotifications(bAttach);
            if (bAttach)
            {
                _AppController.OnProjectReloaded += OnProjectReloaded;
                _AppController.OnProjectClosed += OnProjectClosed;
                DVDProjectManager.Inst.ApplyThemeCompleted += OnApplyThemeCompleted;
                DVDProjectManager.Inst.NewProjectCompletedEvent += OnNewProjectCompleted;

                if (_ThemeSelectionCtrlVM != null)
                    _ThemeSelectionCtrlVM.ThemeSelectedEvent += OnThemeSelectedChanged;

                if (_DraggableMovieCtrlVM != null)
                {
                    _DraggableMovieCtrlVM.SetupNotifications(bAttach);
                }
            }
            else
            {
                _AppController.OnProjectReloaded -= OnProjectReloaded;
                _AppController.OnProjectClosed -= OnProjectClosed;
                DVDProjectManager.Inst.ApplyThemeCompleted -= OnApplyThemeCompleted;
                DVDProjectManager.Inst.NewProjectCompletedEvent -= OnNewProjectCompleted;

                if (_ThemeSelectionCtrlVM != null)
                    _ThemeSelectionCtrlVM.ThemeSelectedEvent -= OnThemeSelectedChanged;

                if (_DraggableMovieCtrlVM != null)
                {
                    _DraggableMovieCtrlVM.SetupNotifications(bAttach);
                }
            }
        }
        #endregion
    }    
}
