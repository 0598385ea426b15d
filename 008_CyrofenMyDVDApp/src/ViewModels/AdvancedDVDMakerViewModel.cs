/*
 * Drives the advanced DVD authoring page. It hosts an ActiveX menu editor control, keeps an
 * observable tree that mirrors the project's menu structure, and reacts to events raised by the
 * shared DVDProjectManager.Inst singleton and the application controller. Project data flows one
 * way: the manager builds a tree of UEDVDMenuTreeItemData, the view model places it (or a deep
 * copy) in DVDMenuTreeRootNode, and thumbnails are loaded later by a thread-pool worker that
 * drains loadThumbnailLaterList and loads each image on the UI dispatcher. SetDVDMenuEditor must
 * run before anything that touches AxCDSMenuEditCtrl, such as ShowDVDMenuEditor, MakeDynamicMotion
 * or SetMute. SetupNotifications(true) and SetupNotifications(false) are paired around view
 * switches so that only the active view model handles project events. DisplayedMenuID is shared
 * state: the editor calls set it, and the background calls read it.
 */
using AxDVDMenuEditor;
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models;
using Cyrofen.MyDVDApp.Models.DVDProject;
using Cyrofen.MyDVDApp.Utility;
using Cyrofen.MyDVDApp.Utility.General;
using Cyrofen.MyDVDApp.Utility.General.TransferPackage;
using GraphBuilderLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using VCUSelectionLib;

namespace Cyrofen.MyDVDApp.ViewModels
{
    /// <summary>
    /// View model for the advanced maker page, built on DVDMakerViewModelBase. It adds the menu
    /// tree, the panel toggle flags, the hosted menu editor control and the handlers for theme and
    /// project events.
    /// </summary>
    public class AdvancedDVDMakerViewModel : DVDMakerViewModelBase
    {
        /// <summary>
        /// Backing store for the bound tree. Each reload clears it and adds exactly one top-level
        /// node, which is either the root menu node or an intro node whose first child is the root
        /// (see GetRootNode).
        /// </summary>
        private ObservableCollection<UEDVDMenuTreeItemData> _DVDMenuTreeRootNode;
        private ICollectionView _ThemeList;
        private UEDVDThemeItem _DefaultThemeItem;
        /// <summary>
        /// Theme panel control. OnProjectReloaded looks up a method named UESetSelectedThemeItem on
        /// it through reflection and invokes it, so any control type that exposes such a method
        /// with one parameter works here.
        /// </summary>
        public System.Windows.Controls.UserControl refThemeCtrl { get; set; }
        // extra ui properties
        public ObservableCollection<UEDVDMenuTreeItemData> DVDMenuTreeRootNode
        {
            get { return _DVDMenuTreeRootNode; }
            set { SetProperty(ref _DVDMenuTreeRootNode, value); }
        }

        /// <summary>
        /// Write-only format string used by SetMenuBackground. Its {0} placeholder receives the
        /// rejected file's name, so the default "{0}" shows the bare file name as the whole
        /// message.
        /// </summary>
        public string ImportFiletypeInvalidMessage { set { _importFiletypeInvalidMessage = value; } }
       
        
        
        
        public ICollectionView ThemeList
        {
            get { return _ThemeList; }
            set { SetProperty(ref _ThemeList, value); }
        }

      

        /// <summary>
        /// Raises PropertyChanged under the name "RefreshThemeList", which is not a property of
        /// this class. Only listeners that watch for that exact name react, and ThemeList bindings
        /// are not re-read because of it.
        /// </summary>
        public void RefreshThemeList()
        {
            OnPropertyChanged("RefreshThemeList");
        }

        public UEDVDThemeItem DefaultThemeItem
        {
            get { return _DefaultThemeItem; }
            set { SetProperty(ref _DefaultThemeItem, value); }
        }
        /// <summary>
        /// Computed on every read from the controller's last project type, so it is false only for
        /// AVCHD projects. No change notification is raised when that type changes.
        /// </summary>
        public bool EnableIntroVideo
        {
            get
            {
                return !(_AppController.LastProjectType == MyDVDProjectType.AVCHDProject);
            }
        }
        /// <summary>
        /// Themes applied during the session. AddAppliedThemeList skips an item that Contains
        /// already finds, so each item is stored once under its equality.
        /// </summary>
        private List<UEDVDThemeItem> _appliedThemeList = new List<UEDVDThemeItem>();
        public List<UEDVDThemeItem> AppliedThemeList { get {return _appliedThemeList; } }
        public void AddAppliedThemeList(UEDVDThemeItem item)
        {
            if (!_appliedThemeList.Contains(item))
            {
                _appliedThemeList.Add(item);
            }
        }
        public void ClearAppliedThemeList()
        {
            _appliedThemeList.Clear();
        }
        /// <summary>
        /// Read without a null check by both single-menu theme handlers to pick chapter and
        /// main-menu thumbnails. It must therefore be set before an ApplyThemeOnSingleMenuCompleted
        /// event arrives.
        /// </summary>
        public UEDVDThemeItem CurrentAppliedTheme { get; set; }
        // expand controls
        private bool _bThemeToggleButtonChecked = false;
        public bool ThemeToggleButtonChecked
        {
            get { return _bThemeToggleButtonChecked; }
            set { SetProperty(ref _bThemeToggleButtonChecked, value); }
        }
        private bool _bMediaToggleButtonChecked = true;
        public bool MediaToggleButtonChecked
        {
            get { return _bMediaToggleButtonChecked; }
            set { SetProperty(ref _bMediaToggleButtonChecked, value); }
        }
        private bool _bChapterToggleButtonChecked = true;
        public bool ChapterToggleButtonChecked
        {
            get { return _bChapterToggleButtonChecked; }
            set { SetProperty(ref _bChapterToggleButtonChecked, value); }
        }
        /// <summary>
        /// Taken from MenuLess once, when the instance is created. It changes later only if
        /// something assigns ChapterToggleButtonIsEnabled.
        /// </summary>
        private bool _bChapterToggleButtonIsEnabled = !DVDProjectManager.Inst.MenuLess;
        public bool ChapterToggleButtonIsEnabled
        {
            get { return _bChapterToggleButtonIsEnabled; }
            set { SetProperty(ref _bChapterToggleButtonIsEnabled, value); }
        }

        private bool _bMovieToggleButtonChecked = true;
        public bool MovieToggleButtonChecked
        {
            get { return _bMovieToggleButtonChecked; }
            set { SetProperty(ref _bMovieToggleButtonChecked, value); }
        }
        private bool _bPhotoToggleButtonChecked = false;
        public bool PhotoToggleButtonChecked
        {
            get { return _bPhotoToggleButtonChecked; }
            set { SetProperty(ref _bPhotoToggleButtonChecked, value); }
        }
        private bool _bMusicToggleButtonChecked = false;
        public bool MusicToggleButtonChecked
        {
            get { return _bMusicToggleButtonChecked; }
            set { SetProperty(ref _bMusicToggleButtonChecked, value); }
        }
        private bool _bShowMediaSelector = true;
        public bool ShowMediaSelector
        {
            get { return _bShowMediaSelector; }
            set { SetProperty(ref _bShowMediaSelector, value); }
        }
        private bool _bShowMenuTreeView;
        public bool ShowMenuTreeView
        {
            get { return _bShowMenuTreeView; }
            set { SetProperty(ref _bShowMenuTreeView, value); }
        }
        private bool _bShowMenuEditorButton = true;
        public bool ShowMenuEditorButton
        {
            get { return _bShowMenuEditorButton; }
            set { SetProperty(ref _bShowMenuEditorButton, value); }
        }
        private string _ShowMenueTreeButtonTooltip;
        public string ShowMenueTreeButtonTooltip
        {
            get { return _ShowMenueTreeButtonTooltip; }
            set { SetProperty(ref _ShowMenueTreeButtonTooltip, value); }
        }
        //MenuBackgroundMusic
        private bool _bkMusicMute = false;
        /// <summary>
        /// The setter stores the flag without raising PropertyChanged and without calling SetMute,
        /// so it only records state for other code to read.
        /// </summary>
        public bool bkMusicMute
        {
            get { return _bkMusicMute; }
            set { _bkMusicMute = value; }
        }
        private bool _MakeDynamicMotion;
        /// <summary>
        /// The setter plays or pauses the editor's graph on every assignment, even when the value
        /// is unchanged. It needs AxCDSMenuEditCtrl to exist, which SetDVDMenuEditor ensures.
        /// </summary>
        public bool MakeDynamicMotion
        {
            get { return _MakeDynamicMotion; }
            set
            {
                if (value)
                    AxCDSMenuEditCtrl.PlayGraph();
                else
                    AxCDSMenuEditCtrl.PauseGraph();
                SetProperty(ref _MakeDynamicMotion, value);
            }
        }
        /// <summary>
        /// Passes the integer flag straight to the editor control. As with MakeDynamicMotion, the
        /// control must already have been created.
        /// </summary>
        public void SetMute(int bMute)
        {
            AxCDSMenuEditCtrl.SetMute(bMute);
        }

        private UEDVDMenuTreeItemData _selectedMenuTreeNode;
        public UEDVDMenuTreeItemData SelectedMenuTreeNode
        {
            get { return _selectedMenuTreeNode; }
            set { SetProperty(ref _selectedMenuTreeNode, value); }
        }

        // DVD volume
        private double _DVDVolume = 50;
        /// <summary>
        /// Volume on a 0 to 100 scale, where 50 is the default. The project level is the value
        /// divided by 100: setting 75 sends 0.75 to SetAudioLevel. The system volume is stepped
        /// only once per change, whatever its size: moving from 50 to 80 makes a single IncVolume
        /// call, and moving from 80 to 20 makes a single DecVolume call.
        /// </summary>
        public double DVDVolume
        {
            get { return _DVDVolume; }
            set
            {
                if (_DVDVolume != value)
                {
                    if (_DVDVolume < value)
                        UtilityFunction.IncVolume(new WindowInteropHelper(_AppController.GetAppWnd()).Handle);
                    else
                        UtilityFunction.DecVolume(new WindowInteropHelper(_AppController.GetAppWnd()).Handle);
                    DVDProjectManager.Inst.SetAudioLevel(value / 100.0);
                }
                SetProperty(ref _DVDVolume, value);
            }
        }



        // member variable
        private string _importFiletypeInvalidMessage = "{0}";
        /// <summary>
        /// One graph manager for the lifetime of this view model. ShowDVDMenuEditor hands this same
        /// instance to the project manager and to the editor control on every call.
        /// </summary>
        private VCEGraphManagerClass gm = new VCEGraphManagerClass();
        /// <summary>
        /// Work queue shared between the UI thread, which fills it through
        /// CheckingNodeForLoadThumbnailLater and DeepCopyTreeNodeInternal, and the thread-pool
        /// workers that drain it. Every access is done under a lock on the list itself. Workers
        /// read the first entry and remove it only after it has been processed.
        /// </summary>
        private IList<UEDVDMenuTreeItemData> loadThumbnailLaterList = new List<UEDVDMenuTreeItemData>();

        // for DSMenuEditor        
        private const uint DVDCMD_BASE = 0x1000;
        /// <summary>
        /// Command codes compared against wParam in OnDVDMenuEditorMouseEvent. They are written as
        /// offsets from the same base value that DVDCMD_BASE holds.
        /// </summary>
        private const uint DVDCMD_VIEW_MENU = 0x1000 + 0x0037;
        private const uint DVDCMD_DELETE_BUTTON = 0x1000 + 0x0018;
        /// <summary>
        /// Id of the menu most recently shown in the editor. SetMenuBackground and both
        /// background-audio methods act on this menu, not on the tree selection.
        /// </summary>
        private uint DisplayedMenuID;
        /// <summary>
        /// Selection category passed to Activate and to get_SelectionCount. Only the DVD value is
        /// used.
        /// </summary>
        private enum VCUSelectionType
        {
            VCST_DVD = 1
        }
        private VCUSelectionClass VCUObjectSelection;

        /// <summary>
        /// Attaches to the manager and controller events at once and starts with the tree view
        /// shown. When no project is loaded yet, it defers project creation to the application
        /// window's loaded event. That deferred work runs only if the last work page was this view.
        /// </summary>
        public AdvancedDVDMakerViewModel(IApplicationController appController) : base(appController)
        {
            SetupNotifications(true);
            ShowMenuTreeView = true;
            
            if (DVDProjectManager.Inst.ProjectDataObj == null)
            {
                _AppController.AppWndLoadedEvent += (sender, e) =>
                {
                    if (_AppController.LastWorkPageView == ViewMode.AdvancedDVDMaker)
                    {
                        // The window stays disabled until a completion handler, such as
                        // OnProjectReloaded or a thumbnail worker, calls EnableAppWnd(true, true,
                        // false).
                        _AppController.EnableAppWnd(false, false, true);
                        // Both view models subscribe to the same singleton events. Detaching the
                        // MagicDVD view model keeps its handlers from also reacting to the project
                        // load started below.
                        DVDMakerViewModelBase viewModel = _AppController.ViewManager.GetViewModel(ViewMode.MagicDVD) as DVDMakerViewModelBase;
                        if (viewModel != null)
                        {
                            //detach event
                            viewModel.SetupNotifications(false);
                        }
                        // Command-line start. A TitleTransfer payload decides between adding to an
                        // existing project and creating a new one. Any other payload, or none,
                        // opens ProjectFileName directly, and only the TitleTransfer path resets
                        // IsOpenProjectFromCommandLine.
                        if (IsOpenProjectFromCommandLine)
                        {
                            TitleTransfer titletrans = null;
                            if (TransferVideoFromCommandLine != null)
                            {
                                titletrans = TransferVideoFromCommandLine as TitleTransfer;
                            }
                            string openFile = string.Empty;
                            if (titletrans != null)
                            {
                                //if seamless transfer, then compose the full path,
                                //else if creates new project, means the full path project file does not exist
                                //else (add to existing project), just use previous opened project file
                                if (!titletrans.TransferToNewProject())
                                {
                                    // Fallback chain: the composed project path is tried first,
                                    // then the last opened or saved project, and finally an empty
                                    // string. For example, if the composed file is missing and the
                                    // last project file was deleted, openFile ends up empty and a
                                    // new project is created below.
                                    openFile = titletrans.ComposeFullProjectFileName();
                                    if ((string.IsNullOrEmpty(openFile) || !File.Exists(openFile)))
                                    {
                                        openFile = _AppController.LastOpenedOrSavedProject;
                                    }
                                    if (!File.Exists(openFile))
                                    {
                                        openFile = string.Empty;
                                    }
                                }
                                // An empty path covers two cases: a transfer that asks for a new
                                // project, and a transfer for which no existing project file was
                                // found.
                                if (string.IsNullOrEmpty(openFile))
                                {
                                    //creates new project
                                    DVDProjectManager.Inst.NewProjectAsync(GetDiscTypeFromTransferString(titletrans.Project.DiscFormat),
                                          UtilityFunction.CominbeDVDThemePathFromAppRoot(_AppController.AppRootPath, _AppController.DefaultProjectAspectIs16x9),
                                          _AppController.DefaultProjectTheme, _AppController.DefaultProjectAspectIs16x9);
                                }
                                else
                                {
                                    //must be add video to project
                                    ProjectFileName = openFile;
                                    // ProjectFileName is assigned first because it is the value
                                    // passed to OpenProject, and it remains the current project
                                    // name afterwards.
                                    DVDProjectManager.Inst.OpenProject(ProjectFileName, true);
                                }
                                //reset OpenProjectFromCommandLine
                                IsOpenProjectFromCommandLine = false;
                            }
                            else
                            {
                                //must be Open project from command line 
                                DVDProjectManager.Inst.OpenProject(ProjectFileName, true);
                            }
                        }
                        else
                        {
                            // load document
                            DVDProjectManager.Inst.NewProjectAsync(_AppController.LastProjectType,
                                UtilityFunction.CominbeDVDThemePathFromAppRoot(_AppController.AppRootPath, _AppController.DefaultProjectAspectIs16x9),
                                _AppController.DefaultProjectTheme, _AppController.DefaultProjectAspectIs16x9);
                        }
                        //for whatever project load, we need to add contents into new project
                        if (!string.IsNullOrEmpty(ProjectFolderFromCommandLine))
                        {
                            // The optional callback stored by SetAppLoadedForCommandLineAction
                            // runs here, after the load or create call has been issued, so that
                            // the folder contents can be added to the project.
                            if (AppLoadedForCommandLineAction != null)
                            {
                                AppLoadedForCommandLineAction();
                            }
                            // The command-line folder is cleared on the MagicDVD view model
                            // fetched above, not on this instance.
                            viewModel.ProjectFolderFromCommandLine = string.Empty;
                        }
                    }
                };
            }
        }
        /// <summary>
        /// Creates new selection objects on every call and then initializes and activates the
        /// editor control in DVD selection mode. The editor jumps to menuId only when the tree view
        /// is hidden, and any exception from that jump is swallowed. DisplayedMenuID is updated in
        /// every case.
        /// </summary>
        public void ShowDVDMenuEditor(object projData, uint menuId)        
        {
            // The DVD selection object is kept in a field because OnDVDMenuEditorMouseEvent later
            // reads its selection count. The menu selection object lives only as long as the
            // control holds it.
            VCUObjectSelection = new VCUSelectionClass();

            VCUMenuSelectionClass VCUMenuObjectSelection = new VCUMenuSelectionClass();
            //this must be called before other time
            DVDProjectManager.Inst.GraphManager = gm;
            // The editor is parented to the application window through its native handle, which is
            // passed as a 32-bit integer.
            var wih = new WindowInteropHelper(_AppController.GetAppWnd());                        
             AxCDSMenuEditCtrl.Initialize(wih.Handle.ToInt32(), projData, gm, VCUMenuObjectSelection, VCUObjectSelection);
           AxCDSMenuEditCtrl.Activate((int)VCUSelectionType.VCST_DVD);
            try
            {   
                   // With the tree view shown, the editor is not moved here. Tree selection and
                   // the editor's own view-menu command drive what it displays.
                   if(!ShowMenuTreeView)
	                   AxCDSMenuEditCtrl.ViewMenu( menuId );
                   

            }
            catch (Exception)
            {
 
            }
            DisplayedMenuID = menuId;
        }

        // user script command        
        public void RefreshDVDMenuEditor(uint menuId)
        {
            // Unlike ShowDVDMenuEditor, there is no try/catch here, so errors from ViewMenu reach
            // the caller. The editor and DisplayedMenuID change together.
            AxCDSMenuEditCtrl.ViewMenu(menuId);
            DisplayedMenuID = menuId;

        }

        public void SetAppLoadedForCommandLineAction(Action action)
        {
            // Stores the callback that the window-loaded handler in the constructor invokes after
            // a command-line project load.
            AppLoadedForCommandLineAction = action;
        }
        /// <summary>
        /// The first call creates the control, places it in the host only if the host has no child
        /// yet, and hooks the text-edit events. Later calls keep the existing control and host and
        /// only DeInitialize it; the menuEditorHost argument is then not used. Either way, the
        /// editor is re-initialized on the root menu when a project is loaded.
        /// </summary>
        public void SetDVDMenuEditor(WindowsFormsHost menuEditorHost)               
        {
            if (AxCDSMenuEditCtrl == null)
            {
                AxCDSMenuEditCtrl = new AxCDSMenuEditCtrl();
                // If the host already holds a child, the new control is still kept in
                // AxCDSMenuEditCtrl but is not shown in the host.
                if (menuEditorHost.Child == null)                
                    menuEditorHost.Child = AxCDSMenuEditCtrl;
                MenuEditorHost = menuEditorHost;
                AxCDSMenuEditCtrl.OnExitTextEditMode += AxCDSMenuEditCtrl_OnExitTextEditMode;
                AxCDSMenuEditCtrl.OnEnterTextEditMode += AxCDSMenuEditCtrl_OnEnterTextEditMode;
            }
            else
                AxCDSMenuEditCtrl.DeInitialize();
            //reload the menu editor if any project has loaded
            if (DVDProjectManager.Inst.ProjectDataObj != null)
            {
                ShowDVDMenuEditor(DVDProjectManager.Inst.ProjectDataObj, DVDProjectManager.Inst.GetRootMenuIDInProject());
            }
        }

        // menu editor events
        private void AxCDSMenuEditCtrl_OnEnterTextEditMode(object sender, EventArgs e)
        {
            // The project is marked changed as soon as text editing starts, so entering edit mode
            // counts as a change even if no text is altered.
            DVDProjectManager.Inst.SetProjectChanged();
        }

        private void AxCDSMenuEditCtrl_OnExitTextEditMode(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Does nothing without a loaded project. Otherwise it asks the manager to pre-resolve
        /// chapter menus and passes ReloadDVDMenuTreeInternal as the callback that rebuilds the
        /// tree afterwards.
        /// </summary>
        public void ReloadDVDMenuTree()
        {
            if (DVDProjectManager.Inst.ProjectDataObj != null)
            {
                DVDProjectManager.Inst.PreResolveChapterMenus(null, ReloadDVDMenuTreeInternal);
            }
        }
        /// <summary>
        /// Rebuilds the tree directly from the project, selects a starting node, and then queues
        /// every node that has a thumbnail path for a single background worker that loads the
        /// images.
        /// </summary>
        private void ReloadDVDMenuTreeInternal()
        {
            if (DVDProjectManager.Inst.ProjectDataObj != null)
            {
                UEDVDMenuTreeItemData root = DVDProjectManager.Inst.CreateDVDMenuTreeFromProject();
                if (DVDMenuTreeRootNode == null)
                    DVDMenuTreeRootNode = new ObservableCollection<UEDVDMenuTreeItemData>();
                else
                    DVDMenuTreeRootNode.Clear();
                // The existing collection is cleared and reused rather than replaced, so controls
                // bound to that instance keep the same collection.
                DVDMenuTreeRootNode.Add(root);
                // auto select the first menu
                UEDVDMenuTreeItemData firstNode = DVDMenuTreeRootNode.First();
                // Selection rule: the first child of the top node is selected when one exists,
                // otherwise the top node itself. For example, Root with children [Main, Extras]
                // selects Main.
                if (firstNode.SubMenus.Count() > 0)
                    firstNode = firstNode.SubMenus.First();
                
              
                SelectedMenuTreeNode = firstNode;
                SelectedMenuTreeNode.IsSelected = true;
                // asynchronous loading of chapter thumbnails (because it takes a long time)
                Debug.Assert(loadThumbnailLaterList.Count == 0);
                CheckingNodeForLoadThumbnailLater(root);
                // The list is assigned only at its declaration, so this test always passes and a
                // worker is queued even when nothing was added. In that case the worker just
                // disables and then re-enables the window.
                if (loadThumbnailLaterList != null)
                {
                    // The worker receives the queue and the controller packed in an object array.
                    // It keeps the window disabled while it drains the queue, and it uses a
                    // blocking Dispatcher.Invoke so that each image is created and assigned on the
                    // UI thread. Each image is frozen before use. Title and chapter nodes receive
                    // ContentThumbnail, other nodes receive NodeThumbnail, and a null image gives
                    // the default thumbnail.
                    ThreadPool.QueueUserWorkItem((state) =>
                      {
                          object[] args = (object[])state;

                          IList<UEDVDMenuTreeItemData> loadThRemain = args.First() as IList<UEDVDMenuTreeItemData>;
                          IApplicationController _appController = args.Last() as IApplicationController;

                          _appController.EnableAppWnd(false, false, true);                        
                          if (loadThRemain != null)
                          {
                              while (loadThRemain.Count > 0)
                              {
                          
                                  UEDVDMenuTreeItemData node;
                                  lock (loadThRemain)
                                  {
                                      // The node is read under the lock but removed only after
                                      // processing, so Count stays above zero while the node is
                                      // being loaded.
                                      node = loadThRemain.FirstOrDefault();
                                  }
                                  // A null result means another worker emptied the list between
                                  // the Count check and this read.
                                  if (node == null)
                                      break;
                                  if (!string.IsNullOrEmpty(node.NodeThumbnailFilePath))
                                  {
                                      try
                                      {                                      
                                          Application.Current.Dispatcher.Invoke(new Action(() =>
                                          {
                                              ImageSource imgsrc = DVDProjectManager.Inst.GetImageSourceByPath(node.NodeThumbnailFilePath);
                                              if (imgsrc != null && imgsrc.CanFreeze)
                                              {                                                                      
                                                  imgsrc.Freeze();                                                    
                                                  if (node.DSMenuNodeType == UEDVDMenuTreeNodeType.TitleNode || node.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterNode)
                                                  {
                                                      node.ContentThumbnail = imgsrc;
                                                  }
                                                  else
                                                  {
                                                      node.NodeThumbnail = imgsrc;
                                                  }
                                              }else if(imgsrc == null)
                                              {
                                                node.NodeThumbnail = UEDVDMenuTreeItemData.GetDefaultNodeThumbnail();
                                              }
                                          }));
                                      }
                                      catch (Exception)
                                      {
                                          node.NodeThumbnail = UEDVDMenuTreeItemData.GetDefaultNodeThumbnail();
                                      }                                  
                                  }
                                  // stop to dequeue in case of the remaining of LoadThumbnai object has been deleted
                                  lock (loadThRemain) loadThRemain.Remove(node);
                                  // Gives up the rest of the time slice so other threads,
                                  // including the UI thread, can run between items.
                                  Thread.Sleep(0);
                              }
                          }
                          // The window is re-enabled only after the queue is empty or a null entry
                          // ends the loop.
                          _appController.EnableAppWnd(true, true, false);

                      }, new object[] { loadThumbnailLaterList, _AppController });
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order walk that queues every node with a non-empty thumbnail path, each
        /// under the list lock because a worker may be draining it. For example, Root(path) → A(no
        /// path) → B(path) queues Root and then B.
        /// </summary>
        private void CheckingNodeForLoadThumbnailLater(UEDVDMenuTreeItemData node)
        {
            if (!string.IsNullOrEmpty(node.NodeThumbnailFilePath))
            {
                lock (loadThumbnailLaterList) loadThumbnailLaterList.Add(node);
            }
            foreach (UEDVDMenuTreeItemData subnode in node.SubMenus)
            {
                CheckingNodeForLoadThumbnailLater(subnode);
            }
        }

       

        /// <summary>
        /// Builds the tree through the awaited manager call, then replaces the collection contents
        /// with a deep copy and selects the first child, as the synchronous reload does. The copy
        /// only queues nodes for thumbnail loading, so the caller must call
        /// StartTasksToRetrieveTreeNodeThumbnails afterwards, as OnApplyThemeCompleted does.
        /// </summary>
        public async Task ReloadDVDMenuTreeAsync()
        {
                   
            if (DVDProjectManager.Inst.ProjectDataObj != null)
            {
               UEDVDMenuTreeItemData  root = await DVDProjectManager.Inst.CreateDVDMenuTreeFromProjectAsync();
               // this must be in UI thread
               if (DVDMenuTreeRootNode == null)
                   DVDMenuTreeRootNode = new ObservableCollection<UEDVDMenuTreeItemData>();
               else
               {

                   // first fire "remove items notification" for all nodes and sub-nodes
                   DVDMenuTreeRootNode.Clear();
               }
               // The nodes inserted into the bound collection are created by DeepCopyTreeNode on
               // the thread that resumes after the await, not the nodes returned by the manager.
               DVDMenuTreeRootNode.Add(DeepCopyTreeNode(root));
               // auto select the first menu
               UEDVDMenuTreeItemData firstNode = DVDMenuTreeRootNode.First();
               if (firstNode.SubMenus.Count() > 0)
                   firstNode = firstNode.SubMenus.First();
               SelectedMenuTreeNode = firstNode;
               SelectedMenuTreeNode.IsSelected = true;
            }
        }

        /// <summary>
        /// Copies the title, expansion state, selection state, menu data, type, set-data flag and
        /// chapter order of each node. A node with a thumbnail path gets only the path and is
        /// queued for later loading; a node without one shares the original image reference.
        /// Children are copied recursively and their ParentNode points to the copy. Properties not
        /// listed here, such as ContentThumbnail, are not copied.
        /// </summary>
        private UEDVDMenuTreeItemData DeepCopyTreeNodeInternal(UEDVDMenuTreeItemData node)
        {
            UEDVDMenuTreeItemData newNode = new UEDVDMenuTreeItemData();
            newNode.SetNodeTitleWithoutUpdateDVDData(node.NodeTitle);
            newNode.IsExpand = node.IsExpand;
            newNode.IsSelected = node.IsSelected;
            newNode.DSMenuNodeData = node.DSMenuNodeData;
            newNode.DSMenuNodeType = node.DSMenuNodeType;
            newNode.HasBeenSetData = node.HasBeenSetData;
            newNode.ChapterOrder = node.ChapterOrder;
            // asynchronous loading of chapter thumbnails (because it takes a long time)
            if (!string.IsNullOrEmpty(node.NodeThumbnailFilePath) )
            {
                newNode.NodeThumbnailFilePath = node.NodeThumbnailFilePath;
                lock (loadThumbnailLaterList) loadThumbnailLaterList.Add(newNode);
            }
            else
            {
                newNode.NodeThumbnail = node.NodeThumbnail;
            }                        
            foreach (UEDVDMenuTreeItemData subnode in node.SubMenus)
            {
                UEDVDMenuTreeItemData subnodeCopy = DeepCopyTreeNodeInternal(subnode);
                subnodeCopy.ParentNode = newNode;
                newNode.AddSubItem(subnodeCopy);
            }
            return newNode;
        }

        public UEDVDMenuTreeItemData DeepCopyTreeNode(UEDVDMenuTreeItemData node)
        {
            // Public entry point to the recursive copy. Every queued node it adds to
            // loadThumbnailLaterList belongs to the new tree.
            return DeepCopyTreeNodeInternal(node);
        }

        /// <summary>
        /// After Reload Tree Data, after the tree refreshed, call this method to start the Thumbnail Image file.
        /// </summary>
        public void StartTasksToRetrieveTreeNodeThumbnails()
        {
            // Same drain loop as the worker in ReloadDVDMenuTreeInternal, except that this one
            // always assigns NodeThumbnail whatever the node type, and any loading error falls
            // through to the default thumbnail. Two calls made before the first worker finishes
            // start two workers on the same list; reading and removing under the lock keeps them
            // from handling an entry twice in a way that breaks the loop.
            if (loadThumbnailLaterList != null)
            {
                ThreadPool.QueueUserWorkItem((state) =>
                {
                    object[] args = (object[])state;

                    IList<UEDVDMenuTreeItemData> loadThRemain = args.First() as IList<UEDVDMenuTreeItemData>;
                    IApplicationController _appController = args.Last() as IApplicationController;

                    _appController.EnableAppWnd(false, false, true);
                    if (loadThRemain != null)
                    {
                        while (loadThRemain.Count > 0)
                        {
                            
                            UEDVDMenuTreeItemData node;
                            lock (loadThRemain)
                            {
                                node = loadThRemain.FirstOrDefault();
                            }
                            if (node == null)
                                break;
                            if (!string.IsNullOrEmpty(node.NodeThumbnailFilePath))
                            {
                                try
                                {                                
                                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                    {
                                        ImageSource imgsrc = DVDProjectManager.Inst.GetImageSourceByPath(node.NodeThumbnailFilePath);
                                        if (imgsrc.CanFreeze)
                                        {
                                            imgsrc.Freeze();
                                            node.NodeThumbnail = imgsrc;
                                        }
                                    }));
                                }
                                catch (Exception)
                                {
                                    node.NodeThumbnail = UEDVDMenuTreeItemData.GetDefaultNodeThumbnail();
                                }                                    
                            }
                            // stop to dequeue in case of the remaining of LoadThumbnai object has been deleted
                            lock (loadThRemain) loadThRemain.Remove(node);
                            Thread.Sleep(0);
                        }
                    }
                    _appController.EnableAppWnd(true, true, false);                    
                }, new object[] { loadThumbnailLaterList, _AppController });
            }
        }
        public void ApplyThemeForAllChapterMenuNodeOnUI(UEDVDMenuTreeItemData startNode, UEDVDThemeItem theme)
        {
            // DSMenuNodeType is tested as a bit flag. A node whose type contains all the
            // ChapterMenuNode bits gets the theme's chapter thumbnail and its children are
            // visited; the descent stops at the first node whose type lacks those bits.
            if ((startNode.DSMenuNodeType & UEDVDMenuTreeNodeType.ChapterMenuNode)== (UEDVDMenuTreeNodeType.ChapterMenuNode))
            {
                startNode.NodeThumbnail = theme.ChapterThumbnail; ;
                foreach (UEDVDMenuTreeItemData subNode in startNode.SubMenus)
                {
                    ApplyThemeForAllChapterMenuNodeOnUI(subNode, theme);
                }
            }
        }
        public void SetMenuBackgroundAudio(string mediaFile)
        {
            // Keyed on DisplayedMenuID, so the audio goes to whichever menu the editor last
            // displayed.
            DVDProjectManager.Inst.SetMenuBackgroundAudio(DisplayedMenuID, mediaFile);
        }

        public string GetMenuBackgroundAudio()
        {
            // Reads the background audio of the menu the editor last displayed, through the same
            // DisplayedMenuID key as the setter.
            return DVDProjectManager.Inst.GetMenuBackgroundAudio(DisplayedMenuID);
        }
        /// <summary>
        /// mediaFile: the background media file for currently selected root-level menu
        /// </summary>
        public void SetMenuBackground(string mediaFile)
        {
            // An invalid file shows the formatted message and returns before anything in the
            // project or the tree changes.
            if (!DVDProjectManager.Inst.IsMediaFileValid(mediaFile))
            {
                string message = string.Format(_importFiletypeInvalidMessage, Path.GetFileName(mediaFile));
                MessageBox.Show(message);
                return;
            }

            DVDProjectManager.Inst.SetMenuBackground(DisplayedMenuID, mediaFile);
            // update thumbnail
            // should use selected node because there are more than one menu 
            // therefore displayedmenuid is alway the last menu id
            UEDVDMenuTreeItemData selNode = SelectedMenuTreeNode;
            // Title, chapter and title-navigation nodes carry no menu thumbnail of their own, so
            // the thumbnail of their parent menu node is refreshed. SelectedMenuTreeNode must be
            // set, and those nodes must have a parent.
            if (selNode.DSMenuNodeType == UEDVDMenuTreeNodeType.TitleNode ||
                selNode.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterNode ||
                selNode.DSMenuNodeType == UEDVDMenuTreeNodeType.TitleNavigationNode)
            {
                selNode = selNode.ParentNode;
            }
            // because set menu background is async, therefore should create a timer to retrieve menu thumbnail
            // otherwise the thumbnail created is invalid (maybe without background image)
            DispatcherTimer timer = new DispatcherTimer();
            timer.Interval = new TimeSpan(0, 0, 1);
            timer.Tick += delegate(object s, EventArgs a)
            {
                timer.Stop();
                // grab the window to get a bitmap
                selNode.NodeThumbnail = UtilityFunction.GrabWindowBitmapToSource(AxCDSMenuEditCtrl.Handle, selNode.NodeThumbnail.Width/selNode.NodeThumbnail.Height);                
            };
            timer.Start();
        }

        /// <summary>
        /// Get the IDVDMenuTreeItemData instance of the root node.
        /// </summary>
        /// <returns></returns>
        public UEDVDMenuTreeItemData GetRootNode()
        {
            // Looks only at the first top-level node. If it is the root, that node is returned;
            // otherwise it is treated as an intro node and its first child is checked. The result
            // is null when the tree is empty or neither node is a root. A non-root top node must
            // have at least one child, or SubMenus[0] throws.
            UEDVDMenuTreeItemData root = null;
            if (DVDMenuTreeRootNode != null && DVDMenuTreeRootNode.Count > 0)
            {
                UEDVDMenuTreeItemData possibleRoot = DVDMenuTreeRootNode[0];
                if (possibleRoot.DSMenuNodeType == UEDVDMenuTreeNodeType.RootNode)
                {
                    root = possibleRoot;
                }
                else
                {// a possible intro node
                    possibleRoot = possibleRoot.SubMenus[0];
                    if (possibleRoot.DSMenuNodeType == UEDVDMenuTreeNodeType.RootNode)
                    {
                        root = possibleRoot;
                    }
                }
            }
            return root;
        }

        public UEDVDMenuTreeItemData GetIntroNode()
        {
            // Only the first top-level node is checked. Null means the tree is empty or starts
            // directly with the root.
            UEDVDMenuTreeItemData root = null;
            if (DVDMenuTreeRootNode != null && DVDMenuTreeRootNode.Count > 0)
            {
                UEDVDMenuTreeItemData possibleRoot = DVDMenuTreeRootNode[0];
                if (possibleRoot.DSMenuNodeType == UEDVDMenuTreeNodeType.IntroNode)
                {
                    root = possibleRoot;
                }                
            }
            return root;
        }

        // event handler
        /// <summary>
        /// Event handler for AB OnProjectClosed event
        /// </summary>
        private void OnProjectClosed()
        {
            // Only the editor control is released. The menu tree and the selection keep their last
            // contents.
            if (AxCDSMenuEditCtrl != null)
                AxCDSMenuEditCtrl.DeInitialize();
        }

        /// <summary>
        /// Event handler for AB OnProjectOpened event
        /// </summary>
        private void OnProjectReloaded()
        {
            // Sets the page label from two concatenated resource strings and picks the disc type
            // from the capacity map for a known disc type. Unknown types fall back to discTypes[1]
            // for DVD and AVCHD, and to the first entry for Blu-ray and Ultra HD, so the DVD and
            // AVCHD fallback needs at least two entries. It then refreshes the editor, the theme
            // panel and the tree, and re-enables the window once the manager reports the tree
            // reload done.
            var discTypes = DiscSpaceIndicatorCtrlVM.DiscTypes;

            switch (DVDProjectManager.Inst.ProjectType)
            {
                case MyDVDProjectType.AVCHDProject:
                    ProjectTypeLabel = _AppController.GetStringResource("Label_Of_AVCHD") + _AppController.GetStringResource("Label_Of_Video");
                    // The capacity map is indexed directly with the project's disc type, so any
                    // known type must be present in DiscCapacities.
                    DiscSpaceIndicatorCtrlVM.SelectedDiscType = (DVDProjectManager.Inst.ProjectDiscType != DiscType.UNKNOWN) ? DiscSpaceIndicatorCtrlVM.DiscCapacities[DVDProjectManager.Inst.ProjectDiscType]: discTypes[1];
                    break;

                case MyDVDProjectType.BlurayProject:
                    ProjectTypeLabel = _AppController.GetStringResource("Label_Of_Bluray") + _AppController.GetStringResource("Label_Of_Video");
                    DiscSpaceIndicatorCtrlVM.SelectedDiscType = (DVDProjectManager.Inst.ProjectDiscType != DiscType.UNKNOWN) ? DiscSpaceIndicatorCtrlVM.DiscCapacities[DVDProjectManager.Inst.ProjectDiscType] : discTypes.FirstOrDefault();
                    break;
                case MyDVDProjectType.UltraHDBlurayProject:
                    ProjectTypeLabel = _AppController.GetStringResource("Label_Of_UltraHDBluray") + _AppController.GetStringResource("Label_Of_Video");
                    DiscSpaceIndicatorCtrlVM.SelectedDiscType = (DVDProjectManager.Inst.ProjectDiscType != DiscType.UNKNOWN) ? DiscSpaceIndicatorCtrlVM.DiscCapacities[DVDProjectManager.Inst.ProjectDiscType] : discTypes.FirstOrDefault();
                    break;

                case MyDVDProjectType.DVDProject:
                default:
                    ProjectTypeLabel = _AppController.GetStringResource("Label_Of_DVD") + _AppController.GetStringResource("Label_Of_Video");
                    DiscSpaceIndicatorCtrlVM.SelectedDiscType = (DVDProjectManager.Inst.ProjectDiscType != DiscType.UNKNOWN) ? DiscSpaceIndicatorCtrlVM.DiscCapacities[DVDProjectManager.Inst.ProjectDiscType] : discTypes[1];
                    break;
            }

            // Notifies bindings that the volume name may have changed with the new project.
            OnPropertyChanged("DiscVolumeName");            

            // Menuless projects have no menus, so the editor is not initialized for them.
            if (DVDProjectManager.Inst.ProjectDataObj != null && !DVDProjectManager.Inst.MenuLess)
            {
                ShowDVDMenuEditor(DVDProjectManager.Inst.ProjectDataObj, DVDProjectManager.Inst.GetRootMenuIDInProject());
            }
          
            if (refThemeCtrl != null)
            {
                // update layout for current project
                MethodInfo methodInfo = refThemeCtrl.GetType().GetMethod("UESetSelectedThemeItem");
                // If the control has no UESetSelectedThemeItem method, the theme panel is simply
                // left as it is.
                if (methodInfo != null)
                {
                    methodInfo.Invoke(refThemeCtrl, new object[] { DVDProjectManager.Inst.ProjectDefaultThemeItem });
                }
            }
            // reload the DVD tree data, then get the selected node
            ReloadDVDMenuTree();
            _AppController.NotifyProjectChanged();
            
                
                // If the manager does not report the reload done here, the window stays disabled
                // until another handler, such as a thumbnail worker, re-enables it.
                if (DVDProjectManager.Inst.ReloadTreeNodeDone())
                {
                      _AppController.EnableAppWnd(true, true, false);
                  
                }
        }

        /// <summary>
        /// Event handler for DVD NewProject event
        /// </summary>
        private void OnNewProjectCompleted(IntPtr wParam, IntPtr lParam)
        {
            // The event arguments are ignored; a finished new project is handled exactly like a
            // reloaded one.
            OnProjectReloaded();
        }

        /// <summary>
        /// Event handler for DVD ApplyTheme event
        /// </summary>
        private async void OnApplyThemeCompleted(IntPtr wParam, IntPtr lParam)
        {
            // With the tree hidden, the editor is moved to the menu linked to the selected node's
            // button, falling back to the root menu. A menu id of 0 is skipped.
            // SelectedMenuTreeNode must be set on this path.
            if (!ShowMenuTreeView)
            {
                object menuObject;
                if (SelectedMenuTreeNode.DSMenuNodeData != 0)
                {
                    menuObject = DVDProjectManager.Inst.GetMenuFromMenuButton(SelectedMenuTreeNode.DSMenuNodeData);
                    if (menuObject == null)
                        menuObject = DVDProjectManager.Inst.GetRootMenu();
                }
                else
                    menuObject = DVDProjectManager.Inst.GetRootMenu();
                if (menuObject != null)
                {
                uint menuID = DVDProjectManager.Inst.GetMenuIDFromMenu(menuObject);
                if (menuID != 0)
                {
                    RefreshDVDMenuEditor(menuID);
                }                
                }
            }
            // refresh the tree
            // the reason why use ReloadDVDMenuTreeAsync() instead of ReloadDVDMenuTree() is ReloadDVDMenuTree()
            // will cause great performance issue, the tree has been frozen after each theme selecting. 
            await ReloadDVDMenuTreeAsync();
            // The thumbnail worker is started only after the awaited reload, because the deep copy
            // made there is what fills the queue.
            if (!ShowMenuTreeView)
                ShowFakePic(false, null, null);
            StartTasksToRetrieveTreeNodeThumbnails();

            // This method is async void, so the rest of it, including this re-enable, runs after
            // the awaited reload completes.
            _AppController.EnableAppWnd(true, true, false);
        }
        /// <summary>
        /// Event handler for DVD ApplyTheme event only for single menu
        /// </summary>
        // problem:  4017123 Main Main menu Newborn theme apply failed and crash -- related to magic background
        private void OnApplyThemeOnSingleMenuCompleted(IntPtr wParam, IntPtr lParam)
        {
            // bool bChapterMenuNeedApplyTheme because the first theme apply's "ApplyThemeOnSingleMenu" will only cause "RootMenu/Main Menu"
            // then nothing will happen because the Chapter menu of "Main Menu" has been created by the first theme apply.
            // therefore the logic handling is : if theme is applied and any node in subtree has been modified = make mulitple menus
            // else if menu has not been changed, apply theme to all chapter menus
            bool bSingleMenuNeedRefreshKeep = true;
            // Here a null menu from the button lookup skips the editor refresh entirely, and the
            // menu id is passed on without checking for 0.
            if (!ShowMenuTreeView)
            {
                object menuObject;
                if (SelectedMenuTreeNode.DSMenuNodeData != 0)
                {
                    menuObject = DVDProjectManager.Inst.GetMenuFromMenuButton(SelectedMenuTreeNode.DSMenuNodeData);
                    
                }
                else
                    menuObject = DVDProjectManager.Inst.GetRootMenu();
                if (menuObject != null)
                {
                    uint menuID = DVDProjectManager.Inst.GetMenuIDFromMenu(menuObject);
                    RefreshDVDMenuEditor(menuID);
                }
            }
            // change the widgets on the tree to match the currently applied theme
            if (SelectedMenuTreeNode != null)
            {
                Debug.Assert(wParam.ToInt32() != 0);
                UEDVDMenuTreeItemData similarNode = SelectedMenuTreeNode;
                // Navigation pages and chapter-flagged nodes are first moved up to the menu that
                // owns them by climbing ParentNode while the type contains the NavigationNode
                // bits. For example, a second navigation page under a menu climbs two levels to
                // that menu.
                if (similarNode.DSMenuNodeType == UEDVDMenuTreeNodeType.NavigationNode || (similarNode.DSMenuNodeType & UEDVDMenuTreeNodeType.ChapterMenuNode)== (UEDVDMenuTreeNodeType.ChapterMenuNode))
                {
                    var temp = similarNode;
                    while ((temp.DSMenuNodeType & UEDVDMenuTreeNodeType.NavigationNode) == UEDVDMenuTreeNodeType.NavigationNode)
                    {
                        temp = temp.ParentNode;
                    }
                    Debug.Assert(temp != null);
                    similarNode = temp;
                }
                // Only chapter menus, menus and the root are adjusted. For any other selected type
                // the tree is left unchanged.
                if (similarNode.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterMenuNode ||
                    similarNode.DSMenuNodeType == UEDVDMenuTreeNodeType.MenuNode || similarNode.DSMenuNodeType == UEDVDMenuTreeNodeType.RootNode)
                {
                    // case1: only one child
                    int existMenuCount = similarNode.SubMenus.Count();
                    UEDVDMenuTreeItemData existNavigationNode = similarNode.SubMenus.FirstOrDefault(p => p.DSMenuNodeType != UEDVDMenuTreeNodeType.TitleNavigationNode && (p.DSMenuNodeType & UEDVDMenuTreeNodeType.NavigationNode) == UEDVDMenuTreeNodeType.NavigationNode);
                    if (existNavigationNode != null)
                    {
                        existMenuCount--;
                    }
                    int navigationBtnCount = DVDProjectManager.Inst.GetMaxButtonCountOnMenu(wParam.ToInt32());
                    if (existMenuCount != navigationBtnCount)
                    {
                        UEDVDMenuTreeItemData rebuiltNode = null;
                        // For a chapter menu, its parent ends up with the rebuilt chapter menu
                        // node as its only child, and thumbnails are queued from the parent
                        // downward.
                        if ((similarNode.DSMenuNodeType & UEDVDMenuTreeNodeType.ChapterMenuNode) == UEDVDMenuTreeNodeType.ChapterMenuNode)
                        {
                            rebuiltNode = DVDProjectManager.Inst.CreateChapterMenuNode(similarNode.DSMenuNodeData);
                            if (rebuiltNode != null)
                            {
                                bSingleMenuNeedRefreshKeep = false;
                                UEDVDMenuTreeItemData theParentOfNode = similarNode.ParentNode;
                                theParentOfNode.SubMenus.Clear();
                                theParentOfNode.SubMenus.Add(rebuiltNode);
                                rebuiltNode.ParentNode = theParentOfNode;
                                similarNode = rebuiltNode;
                                CheckingNodeForLoadThumbnailLater(theParentOfNode);
                                StartTasksToRetrieveTreeNodeThumbnails();
                            }
                        }
                        else
                        {
                            // Other menus are rebuilt from the project for the menu id in wParam.
                            rebuiltNode = DVDProjectManager.Inst.CreateDVDMenuTreeFromProject(null, 0, wParam.ToInt32());
                            if (rebuiltNode != null)
                            {
                                bSingleMenuNeedRefreshKeep = false;
                                UEDVDMenuTreeItemData theParentOfNode = similarNode.ParentNode;
                                // only update the children content, because the selected node has been binded on a node object (SelectedMenuTreeNode)
                                if (similarNode.DSMenuNodeType == UEDVDMenuTreeNodeType.MenuNode)
                                {
                                    int i = theParentOfNode.SubMenus.IndexOf(similarNode);
                                    theParentOfNode.SubMenus[i] = rebuiltNode;
                                    rebuiltNode.ParentNode = theParentOfNode;
                                    similarNode = rebuiltNode;
                                    if (rebuiltNode.DSMenuNodeData == 0)//the root node
                                    {
                                        rebuiltNode.DSMenuNodeData = DVDProjectManager.Inst.GetLinkedButtonIDFromMenuID(theParentOfNode.DSMenuNodeData, wParam.ToInt32());
                                    }
                                    CheckingNodeForLoadThumbnailLater(theParentOfNode);
                                }
                                else
                                {
                                    // The root keeps its node object, which SelectedMenuTreeNode
                                    // and the view hold. Only its children, thumbnail and
                                    // thumbnail path are taken from the rebuilt node, and each
                                    // child's ParentNode is pointed back at it.
                                    similarNode.SubMenus.Clear();
                                    similarNode.SubMenus = new ObservableCollection<UEDVDMenuTreeItemData>(rebuiltNode.SubMenus);
                                    foreach (UEDVDMenuTreeItemData childNode in similarNode.SubMenus)
                                    {
                                        childNode.ParentNode = similarNode;
                                    }
                                   
                                    similarNode.NodeThumbnail = rebuiltNode.NodeThumbnail;
                                    similarNode.NodeThumbnailFilePath = rebuiltNode.NodeThumbnailFilePath;
                                    CheckingNodeForLoadThumbnailLater(similarNode);
                                }
                                StartTasksToRetrieveTreeNodeThumbnails();
                            }
                        }
                        // The old selection is cleared and the selection moves to the node that
                        // now represents the menu, which may be a new object.
                        if (SelectedMenuTreeNode != null)
                        {
                            SelectedMenuTreeNode.IsSelected = false;
                        }
                            SelectedMenuTreeNode = similarNode;
                            SelectedMenuTreeNode.IsSelected = true;
                    }
                    // for root node case: the seamless transfered media files has been apply
                    else
                    {
                        // Walks the chain of first navigation children (title navigation
                        // excluded). Chapter menus and chapter navigation pages get the chapter
                        // thumbnail, everything else the main-menu thumbnail. For example, Root →
                        // Nav → Nav sets three main-menu thumbnails.
                        for (UEDVDMenuTreeItemData node = similarNode; node != null; node = node.SubMenus.FirstOrDefault(p => (p.DSMenuNodeType & UEDVDMenuTreeNodeType.NavigationNode)== UEDVDMenuTreeNodeType.NavigationNode && p.DSMenuNodeType != UEDVDMenuTreeNodeType.TitleNavigationNode))
                        {
                            if (node.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterMenuNode || node.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterNavigationNode)
                            {
                                node.NodeThumbnail = CurrentAppliedTheme.ChapterThumbnail;
                            }
                            else
                            {
                                node.NodeThumbnail = CurrentAppliedTheme.MainMenuThumbnail;
                            }
                        }
                    }
                }
            }
            // The main window cursor is reset to the arrow whichever branch ran.
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            // End ProgressBar
           
            if (bSingleMenuNeedRefreshKeep)
            _AppController.EnableAppWnd(true, true, false);
        }
        /// <summary>
        /// Event handler for DVD ApplyTheme event only for single menu
        /// </summary>
        // problem:  4017123 Main Main menu Newborn theme apply failed and crash -- related to magic background
        private void OnApplyThemeOnSingleMenuCompleted12(IntPtr wParam, IntPtr lParam)
        {
            // bool bChapterMenuNeedApplyTheme because the first theme apply's "ApplyThemeOnSingleMenu" will only cause "RootMenu/Main Menu"
            // then nothing will happen because the Chapter menu of "Main Menu" has been created by the first theme apply.
            // therefore the logic handling is : if theme is applied and any node in subtree has been modified = make mulitple menus
            // else if menu has not been changed, apply theme to all chapter menus
            bool bSingleMenuNeedRefreshKeep = true;
            if (!ShowMenuTreeView)
            {
                object menuObject;
                if (SelectedMenuTreeNode.DSMenuNodeData != 0)
                {
                    menuObject = DVDProjectManager.Inst.GetMenuFromMenuButton(SelectedMenuTreeNode.DSMenuNodeData);
                }
                else
                    menuObject = DVDProjectManager.Inst.GetRootMenu();
                if (menuObject != null)
                {
                    uint menuID = DVDProjectManager.Inst.GetMenuIDFromMenu(menuObject);
                    RefreshDVDMenuEditor(menuID);
                }
            }
            // change the widgets on the tree to match the currently applied theme
            if (SelectedMenuTreeNode != null)
            {
                // Counts every child of the selected node except the first navigation child.
                // Unlike the handler above, title navigation nodes are not excluded here.
                int existMenuCount = SelectedMenuTreeNode.SubMenus.Count;
                UEDVDMenuTreeItemData existNavigationNode = SelectedMenuTreeNode.SubMenus.FirstOrDefault(p => (p.DSMenuNodeType & UEDVDMenuTreeNodeType.NavigationNode)== UEDVDMenuTreeNodeType.NavigationNode);
                if (existNavigationNode != null)
                {
                    existMenuCount--;
                }
                Debug.Assert(wParam.ToInt32() != 0);
                int navigationBtnCount=0;
                
                // For chapter-flagged nodes, the button count comes from the nearest ancestor
                // typed exactly ChapterMenuNode. If no such ancestor exists, the climb stops at
                // the top node.
                if ((SelectedMenuTreeNode.DSMenuNodeType & UEDVDMenuTreeNodeType.ChapterMenuNode)== (UEDVDMenuTreeNodeType.ChapterMenuNode))
                {
                    UEDVDMenuTreeItemData chapterMenuNode = SelectedMenuTreeNode;
                    while (chapterMenuNode.DSMenuNodeType != UEDVDMenuTreeNodeType.ChapterMenuNode)
                    {
                        if (chapterMenuNode.ParentNode!= null)
                            chapterMenuNode = chapterMenuNode.ParentNode;
                        else
                            break;
                    }
                    navigationBtnCount=DVDProjectManager.Inst.GetMaxButtonCountOnMenu(chapterMenuNode.DSMenuNodeData);
                }
                else
                    navigationBtnCount=DVDProjectManager.Inst.GetMaxButtonCountOnMenu(wParam.ToInt32());

                if (existMenuCount != navigationBtnCount)
                {
                    UEDVDMenuTreeItemData rebuiltNode = null;
                    UEDVDMenuTreeItemData theParentOfNode = SelectedMenuTreeNode;
                    // Chapter case: the rebuilt chapter menu takes slot 0 of its parent's
                    // children, and the selection moves to it only if the selection was a
                    // descendant rather than the chapter menu itself.
                    if ((SelectedMenuTreeNode.DSMenuNodeType & UEDVDMenuTreeNodeType.ChapterMenuNode)== (UEDVDMenuTreeNodeType.ChapterMenuNode))
                    {
                        // for title, only one chapter => only valid for chapter menus of the title
                        Debug.Assert(SelectedMenuTreeNode.ParentNode != null);
                        UEDVDMenuTreeItemData currChapterMenu = SelectedMenuTreeNode;
                        while (currChapterMenu.DSMenuNodeType != UEDVDMenuTreeNodeType.ChapterMenuNode)
                        {
                            if (currChapterMenu.ParentNode != null)
                                currChapterMenu = currChapterMenu.ParentNode;
                            else
                                break;
                        }
                        Debug.Assert(theParentOfNode != null && currChapterMenu.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterMenuNode);
                        rebuiltNode = DVDProjectManager.Inst.CreateChapterMenuNode(currChapterMenu.DSMenuNodeData);
                        theParentOfNode = currChapterMenu.ParentNode;
                        if (rebuiltNode != null)
                        {
                            bSingleMenuNeedRefreshKeep = false;
                            theParentOfNode.SubMenus[0] = rebuiltNode;
                            rebuiltNode.ParentNode = theParentOfNode;                            
                            CheckingNodeForLoadThumbnailLater(rebuiltNode);
                            StartTasksToRetrieveTreeNodeThumbnails();
                            if (currChapterMenu != SelectedMenuTreeNode)
                            {
                                if (SelectedMenuTreeNode != null)
                                {
                                    SelectedMenuTreeNode.IsSelected = false;
                                }
                                SelectedMenuTreeNode = rebuiltNode;
                                rebuiltNode.IsSelected = true;
                            }
                        }
                    }
                    else if (theParentOfNode.DSMenuNodeType == UEDVDMenuTreeNodeType.NavigationNode)
                    {
                        while (theParentOfNode.DSMenuNodeType == UEDVDMenuTreeNodeType.NavigationNode)
                        {
                            theParentOfNode = theParentOfNode.ParentNode;
                        }
                        Debug.Assert(theParentOfNode != null);
                        rebuiltNode = DVDProjectManager.Inst.CreateDVDMenuTreeFromProject(null, 0, wParam.ToInt32());
                        if (rebuiltNode != null)
                        {
                            bSingleMenuNeedRefreshKeep = false;
                            if (theParentOfNode.ParentNode != null)
                            {
                                int i = theParentOfNode.ParentNode.SubMenus.IndexOf(theParentOfNode);
                                theParentOfNode.ParentNode.SubMenus[i] = rebuiltNode;
                                rebuiltNode.ParentNode = theParentOfNode.ParentNode;
                                CheckingNodeForLoadThumbnailLater(rebuiltNode);
                                StartTasksToRetrieveTreeNodeThumbnails();
                            }
                            else
                            {

                                theParentOfNode.SubMenus = new ObservableCollection<UEDVDMenuTreeItemData>(rebuiltNode.SubMenus);
                                foreach (UEDVDMenuTreeItemData childNode in theParentOfNode.SubMenus)
                                {
                                    childNode.ParentNode = theParentOfNode;
                                }
                                theParentOfNode.NodeThumbnail = rebuiltNode.NodeThumbnail;
                                theParentOfNode.NodeThumbnailFilePath = rebuiltNode.NodeThumbnailFilePath;
                                CheckingNodeForLoadThumbnailLater(theParentOfNode);
                                StartTasksToRetrieveTreeNodeThumbnails();
                            }
                            SelectedMenuTreeNode.IsSelected = false;
                            SelectedMenuTreeNode = theParentOfNode;
                            SelectedMenuTreeNode.IsSelected = true;
                        }
                    }
                    else
                    {
                        // Remaining types are rebuilt from the node's own menu data, and the node
                        // object keeps its identity while taking over the rebuilt children, data
                        // and thumbnail.
                        rebuiltNode = DVDProjectManager.Inst.CreateDVDMenuTreeFromProjectNode(null, theParentOfNode.DSMenuNodeData);
                        if (rebuiltNode != null)
                        {
                            bSingleMenuNeedRefreshKeep = false;
                            theParentOfNode.SubMenus = new ObservableCollection<UEDVDMenuTreeItemData>(rebuiltNode.SubMenus);
                            theParentOfNode.DSMenuNodeData = rebuiltNode.DSMenuNodeData;
                            theParentOfNode.NodeThumbnail = rebuiltNode.NodeThumbnail;
                            theParentOfNode.NodeThumbnailFilePath = rebuiltNode.NodeThumbnailFilePath;
                            foreach (UEDVDMenuTreeItemData childNode in theParentOfNode.SubMenus)
                            {
                                childNode.ParentNode = theParentOfNode;
                            }
                            CheckingNodeForLoadThumbnailLater(rebuiltNode);
                            StartTasksToRetrieveTreeNodeThumbnails();
                        }
                    }
                }
                else
                {
                    // Equal counts: thumbnails only. Chapter-flagged nodes restyle the whole
                    // chapter subtree from their ChapterMenuNode ancestor, navigation pages
                    // restyle their chain, and menus and the root restyle only themselves.
                    UEDVDMenuTreeItemData temp = SelectedMenuTreeNode;
                    if ((temp.DSMenuNodeType & UEDVDMenuTreeNodeType.ChapterMenuNode)== (UEDVDMenuTreeNodeType.ChapterMenuNode))
                    {
                        while (temp.DSMenuNodeType != UEDVDMenuTreeNodeType.ChapterMenuNode)
                        {
                            if (temp.ParentNode != null)
                                temp = temp.ParentNode;
                            else
                                break;
                        }
                        Debug.Assert(temp != null && temp.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterMenuNode);
                        ApplyThemeForAllChapterMenuNodeOnUI(temp, CurrentAppliedTheme);
                        // or apply theme itself and above logic chapter menu node no need to be checked
                        // using parentnode then applyThemeforall..
                    }
                    else if (temp.DSMenuNodeType == UEDVDMenuTreeNodeType.NavigationNode)
                    {
                        while (temp.DSMenuNodeType != UEDVDMenuTreeNodeType.NavigationNode)
                        {
                            temp = temp.ParentNode;
                        }
                        Debug.Assert(temp != null);
                        // apply theme for all navi ,from the first one to the last which is the chapter  
                        while (temp != null)
                        {
                            // Walks down through the last child of each page, giving each
                            // navigation page the main-menu thumbnail, and stops before the first
                            // last child that is not a navigation node. For example, Nav1 → Nav2 →
                            // ChapterMenu sets Nav1 and Nav2 only.
                            temp.NodeThumbnail = CurrentAppliedTheme.MainMenuThumbnail;
                            temp = temp.SubMenus.LastOrDefault();
                            if (temp != null && (temp.DSMenuNodeType != UEDVDMenuTreeNodeType.NavigationNode))
                            {// will go to chapter menus
                                break;
                            }
                        }

                    }
                    else if (temp.DSMenuNodeType == UEDVDMenuTreeNodeType.MenuNode || temp.DSMenuNodeType == UEDVDMenuTreeNodeType.RootNode)
                    {
                        // Only the node itself changes here; its children keep their thumbnails.
                        temp.NodeThumbnail = CurrentAppliedTheme.MainMenuThumbnail;
                    }
                }
            }
            Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
            // End ProgressBar
            if (bSingleMenuNeedRefreshKeep)
            _AppController.EnableAppWnd(true, true, false);
        }
        /// <summary>
        /// Event handler for DVD MouseEvent event for DVD menuedtor
        /// </summary>
        public void OnDVDMenuEditorMouseEvent(IntPtr wParam, IntPtr lParam)
        {               
            // For the view-menu command, lParam is the menu id. The tree selection follows the
            // editor: the matching node is selected and its parent expanded, and the editor then
            // shows that menu even if no node matched. SelectedMenuTreeNode must already be set.
            if (wParam.ToInt32() == DVDCMD_VIEW_MENU)
            {
                DisplayedMenuID = (uint)lParam.ToInt32();
                UEDVDMenuTreeItemData node = GetNodeByMenuIDFromSelectedNode((int)DisplayedMenuID);
                if (node != null)
                {
                    SelectedMenuTreeNode.IsSelected = false;
                    node.IsSelected = true;
                    // make sure the node has been expanded, so the view can find and bring the item into visual area
                    if (node.ParentNode != null && !node.ParentNode.IsExpand)
                    {
                        node.ParentNode.IsExpand = true;
                    }
                    SelectedMenuTreeNode = node;
                }
                AxCDSMenuEditCtrl.ViewMenu(DisplayedMenuID);
            }
            else if (wParam.ToInt32() == DVDCMD_DELETE_BUTTON)
            {                
                uint id = 0;
                // Reads how many DVD objects are selected from the selection object created in
                // ShowDVDMenuEditor, so that method must have run before a delete command arrives.
                int NumOfObjects = VCUObjectSelection.get_SelectionCount((uint)VCUSelectionType.VCST_DVD);
                for (int j = 0; j < NumOfObjects; j++)
                {
                }
            }
        }
        /// <summary>
        /// Event handler for OnMenuTitleChangedEvent event for DVD menu editor
        /// </summary>
        public void OnTextElementTitleChangedEvent(IntPtr wParam, IntPtr lParam)
        {
            // lParam carries the id of the edited object. Its new display name is read back from
            // the project and written to the tree without updating the project again. The root
            // menu id maps straight to the root node; any other id is searched for in the tree,
            // and a node must be found.
            int objectId = lParam.ToInt32();
            string titleNew = DVDProjectManager.Inst.GetDisplayNameOnDSObjectByID(objectId);
            UEDVDMenuTreeItemData root = GetRootNode();
            UEDVDMenuTreeItemData node = (objectId == (long)DVDProjectManager.Inst.GetMenuIDFromMenu(DVDProjectManager.Inst.GetRootMenu())) ? root : Internal_SearchTreeByMenuId(root, objectId);
            Debug.Assert(node != null);
            node.SetNodeTitleWithoutUpdateDVDData(titleNew);
        }
        /// <summary>
        /// Event handler for the chapter editing event
        /// </summary>
        public void OnChapterEditingEvent(object production, int dsTitleButtonID, Action action, DVDProjectManager.ChapterEditingFinishedEventHandler finishedEditingEventHandler)
        {
            // All of the event's arguments are ignored. It only collapses the media and theme
            // panels and expands the chapter panel.
            MediaToggleButtonChecked = false;
            ThemeToggleButtonChecked = false;
            ChapterToggleButtonChecked = true;
        }
        // convenient method
        public override void SwitchWorkView(bool inSilent, bool needRefreshMenuTree)
        {
            // detach events   
            if (BeforeSwitchWorkViewDelegate != null && (inSilent || BeforeSwitchWorkViewDelegate()))
            {
                SetupNotifications(false);
                var hostingWindow = _AppController.GetAppWnd();
                if (hostingWindow != null)
                {
                    hostingWindow.Hide();
                    var vm = hostingWindow.DataContext as AppWindowViewModel;
                    if (vm != null)
                    {
                        // save project
                        if (!vm.EnableAutoSave)
                        {
                            // With auto-save off, the user is asked only when the project has
                            // changed, and a Yes answer saves. With auto-save on, the project is
                            // saved without asking.
                            if (DVDProjectManager.Inst.IsProjectChanged)
                            {
                                MessageBoxResult result = MessageBox.Show(_AppController.GetStringResource("Save_Confirm"), "", MessageBoxButton.YesNo);
                                if (result == MessageBoxResult.Yes)
                                    vm.SaveProjectCommand.Execute(null);

                            }
                        }
                        else
                        {
                            vm.SaveProjectCommand.Execute(null);
                        }
                        // switch view                            
                        _AppController.SwitchView(ViewMode.MagicDVD);                        
                        // Read after SwitchView, so this is the view model of the view just
                        // switched to. Attaching it lets it take over the project events this
                        // instance just released.
                        DVDMakerViewModelBase viewModel = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView)
                                  as DVDMakerViewModelBase;

                        if (viewModel != null)
                        {
                            //attach event
                            viewModel.SetupNotifications(true);
                        }
                        // A non-silent switch also starts a new blank project, passing
                        // "fromAdvanced" as the command parameter.
                        if (!inSilent)//just switch view
                        {
                            // load new blank project
                            vm.NewMyDVDProjectCommand.Execute("fromAdvanced");
                        }

                        hostingWindow.Show();
                    }
                }
            }
        }

        public override void PreviewDVDProject()
        {
            // Previews the whole current project through the base overload, with the motion
            // setting taken from EnablePlayMotion.
            PreviewDVDProject(DVDProjectManager.Inst.ProjectDataObj, EnablePlayMotion);
        }
        // event handling
        public override void SetupNotifications(bool bAttach = true)
        {
            // The base class attaches or detaches its own handlers first. Attaching twice
            // subscribes each handler twice, so events then run it twice, and each detach removes
            // one subscription; calls must therefore stay paired.
            base.SetupNotifications(bAttach);                    
            if (bAttach)
            {
                _AppController.OnProjectReloaded += OnProjectReloaded;
                _AppController.OnProjectClosed += OnProjectClosed;               
                DVDProjectManager.Inst.ApplyThemeCompleted += OnApplyThemeCompleted;
                DVDProjectManager.Inst.NewProjectCompletedEvent += OnNewProjectCompleted;
                DVDProjectManager.Inst.ApplyThemeOnSingleMenuCompleted += OnApplyThemeOnSingleMenuCompleted;
                DVDProjectManager.Inst.ChapterEditingEvent +=OnChapterEditingEvent;
                _AppController.DVDMenuEditorMouseEvent += OnDVDMenuEditorMouseEvent;
            }
            else
            {
                _AppController.OnProjectReloaded -= OnProjectReloaded;
                _AppController.OnProjectClosed -= OnProjectClosed;                
                DVDProjectManager.Inst.ApplyThemeCompleted -= OnApplyThemeCompleted;
                DVDProjectManager.Inst.NewProjectCompletedEvent -= OnNewProjectCompleted;
                DVDProjectManager.Inst.ApplyThemeOnSingleMenuCompleted -= OnApplyThemeOnSingleMenuCompleted;
                DVDProjectManager.Inst.ChapterEditingEvent -= OnChapterEditingEvent;
                _AppController.DVDMenuEditorMouseEvent -= OnDVDMenuEditorMouseEvent;
            }
        }

        public void SwitchWorkView2DesignTemplate()
        {
            // Switches straight to the template designer, without detaching notifications or
            // saving, unlike SwitchWorkView.
            _AppController.SwitchView(ViewMode.TemplateDesigner);
        }

        private UEDVDMenuTreeItemData GetNodeByMenuIDFromSelectedNode(int menuid)
        {
            // The search always starts from the root node, not from the selection. The root menu
            // id returns the root directly, and a title-navigation match is replaced by its first
            // child, or null if it has none.
            UEDVDMenuTreeItemData root = GetRootNode();
            // to bring in-visible root node into view, always select root node 
            uint rootMenuID = DVDProjectManager.Inst.GetMenuIDFromMenu(DVDProjectManager.Inst.GetRootMenu());
            if (menuid == (long)rootMenuID)
            {
                return root;
            }
            else
            {
                UEDVDMenuTreeItemData node = Internal_SearchTreeByMenuId(root, menuid);
                if (node != null && node.DSMenuNodeType == UEDVDMenuTreeNodeType.TitleNavigationNode)
                {
                    node = node.SubMenus.FirstOrDefault();
                }
                return node;            
            }
        }
        /// <summary>
        /// Depth-first search. Each menu-like node (menu, navigation, chapter-flagged or title
        /// navigation) is resolved from its button data to a menu object and then to a menu id. The
        /// search descends only into menu-like children, so title and chapter subtrees are skipped.
        /// The uint id and the int argument are compared as long values, so a negative menuid never
        /// matches.
        /// </summary>
        private UEDVDMenuTreeItemData Internal_SearchTreeByMenuId(UEDVDMenuTreeItemData node, int menuid)
        {
            if (node != null)
            {
                if (node.DSMenuNodeType == UEDVDMenuTreeNodeType.MenuNode || node.DSMenuNodeType == UEDVDMenuTreeNodeType.NavigationNode || (node.DSMenuNodeType & UEDVDMenuTreeNodeType.ChapterMenuNode) == UEDVDMenuTreeNodeType.ChapterMenuNode ||
                    (node.DSMenuNodeType == UEDVDMenuTreeNodeType.TitleNavigationNode))
                {
                    object dsobj = DVDProjectManager.Inst.GetMenuFromMenuButton(node.DSMenuNodeData);
                    if (dsobj != null)
                    {
                        uint id = DVDProjectManager.Inst.GetMenuIDFromMenu(dsobj) ;
                        if (id == menuid)
                        {
                            return node;
                        }
                    }
                }
                // instead of breadth first search, using deepth first search to find the subnode of the TitleNavigationNode to retrieve the node and its menuid  
                var subNodes = node.SubMenus.Where(p => p.DSMenuNodeType == UEDVDMenuTreeNodeType.MenuNode || p.DSMenuNodeType == UEDVDMenuTreeNodeType.NavigationNode || ((p.DSMenuNodeType & UEDVDMenuTreeNodeType.ChapterMenuNode) == UEDVDMenuTreeNodeType.ChapterMenuNode) 
                    || p.DSMenuNodeType == UEDVDMenuTreeNodeType.TitleNavigationNode);
                foreach (UEDVDMenuTreeItemData subNode in subNodes)
                {
                    UEDVDMenuTreeItemData foundNode = Internal_SearchTreeByMenuId(subNode, menuid);
                    if (foundNode != null)
                        return foundNode;
                }
            }
            return null;
        }
    }
}
