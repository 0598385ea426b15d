/*
 * Keeps one shared instance that owns the open disc project object and the root menu, and routes
 * every edit through a COM utilities proxy. The edits cover creating, opening and saving projects,
 * adding and removing titles, buttons, submenus and chapter menus, renaming menu text and applying
 * themes. Slow proxy jobs finish later: HandleProxyEvent receives the proxy's messages, installs
 * the new or opened project, clears the changed flag and runs the handler stored by
 * MakeChapterMenu or PreResolveChapterMenus, or raises a completion event. Tree builders walk
 * menus, buttons and linked menus through the proxy and produce UEDVDMenuTreeItemData nodes for
 * the menu editor. Many members cast ProjectDataObj to IDSProjectData and so need a project to be
 * open, and MenuLess decides whether GetRootMenu hands out MenuObj. Edits mark the project changed
 * with SetProjectChanged and usually call NotifyProjectChanged on the application controller;
 * several first stop a running preview graph.
 */
using Cyrofen.MyDVDApp.Interfaces;
using Cyrofen.MyDVDApp.Models.Burn;
using Cyrofen.MyDVDApp.Utility;
using Cyrofen.MyDVDApp.Utility.General;
using Cyrofen.MyDVDApp.Utility.General.TransferPackage;
using Cyrofen.MyDVDApp.ViewModels;
using DSChapterDetectDialogLib;
using DSProjectData;
using DSProjectUtilitiesCOMLib;
using GraphBuilderLib;
using Microsoft.WindowsAPICodePack.Shell;
using MyDVDUtility;
using SbdDataLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;

namespace Cyrofen.MyDVDApp.Models.DVDProject
{
    /// <summary>
    /// Manager class for dvd project.
    /// </summary>
    public sealed class DVDProjectManager
    {
        /// <summary>
        /// The single instance, created on first use of Inst and kept for the life of the process.
        /// </summary>
        private static DVDProjectManager _inst;
        /// <summary>
        /// Lock object that serialises the creation of the instance in Inst.
        /// </summary>
        private static object syncRoot = new Object();

        /// <summary>
        /// Private, so the only way to get an instance is through Inst. The field initialiser for
        /// projectUtilitiesProxy runs before this body, so the proxy already exists when the video
        /// UI skin is set up, once per process.
        /// </summary>
        private DVDProjectManager()
        {
            projectUtilitiesProxy.InitVideoUISkin();
        }

        /// <summary>
        /// Double-checked locking. The outer null test skips the lock once the instance exists. The
        /// inner test stops a second thread, which also saw null before taking the lock, from
        /// building another instance. The controller is taken from Application.Current, so the
        /// first access must come after the WPF application object exists, and that object must
        /// implement IApplicationController or the cast throws.
        /// </summary>
        public static DVDProjectManager Inst
        {
            get
            {
                if (_inst == null)
                {
                    lock (syncRoot)
                    {
                        if (_inst == null)
                        {
                            _inst = new DVDProjectManager();
                            _inst._AppController = (IApplicationController)System.Windows.Application.Current;
                        }
                    }
                }
                return _inst;
            }
        }

        /// <summary>
        /// It holds the DVD Project Data object
        /// </summary>
        private object _ProjectDataObj;


        /// <summary>
        /// The MenuObj should be IDSMenu interface pointer
        /// any change to DS-project should be processed thru
        /// projectUtilitiesProxy interface.
        /// Examples: InsertMenuButton, InsertMenu, etc.
        /// </summary>
        public object MenuObj
        {
            // Holds the project's root menu. HandleProxyEvent sets it after a project is created,
            // opened or re-themed, CreateRootMenu sets it when a menu-less project gets a menu
            // again, and CloseProject clears it. GetRootMenu returns it only while MenuLess is
            // false; GetRootMenuIDInProject and the tree builders read it directly.
            get;
            set;
        }

        /// <summary>
        /// Object of CDSProject or VCUSelectionLib.
        /// </summary>
        public object ProjectDataObj
        {
            // Set by HandleProxyEvent when the proxy reports a new or opened project, and cleared
            // by CloseProject. Many members cast it to IDSProjectData or IDSEncodingParams without
            // a null test, so they throw a null reference while no project is open. Only a few
            // getters fall back to defaults.
            get { return _ProjectDataObj; }
            set
            {
                _ProjectDataObj = value;
            }
        }

        /// <summary>
        /// Theme item that supplies the default main-menu and chapter-menu thumbnails for tree
        /// nodes and the reference list of backgrounds in GetDSMenuObjectThemeFromMenuBackground.
        /// </summary>
        private UEDVDThemeItem _ProjectDefaultThemeItem;
        public UEDVDThemeItem ProjectDefaultThemeItem
        {
            get
            {
                return _ProjectDefaultThemeItem;
            }
            set
            {
                // Storing a theme item also writes its style name into the project's ThemeSource,
                // and GetThemeFromProject reads it back from there. A null item, or no open
                // project, makes this setter throw.
                _ProjectDefaultThemeItem = value;
                (ProjectDataObj as IDSProjectData).ThemeSource = value.ThemeStyleName;
            }
        }

        /// <summary>
        /// Filled in by Inst right after construction, and used for view models, string resources,
        /// busy text and enabling the main window.
        /// </summary>
        private IApplicationController _AppController;

        public Burner _Burner;

        /// <summary>
        /// Derived from ProjectAspectRatio rather than stored. Writing true selects 16:9 and false
        /// selects 4:3, so any other ratio the project might hold reads as false.
        /// </summary>
        public bool Is16x9Project
        {
            get
            {
                return ProjectAspectRatio == MyDVDAspectRatio.aspectratio_16x9;
            }
            set
            {
                ProjectAspectRatio = value ? MyDVDAspectRatio.aspectratio_16x9 : MyDVDAspectRatio.aspectratio_4x3;
            }
        }

        /// <summary>
        /// Preview graph that is stopped before edits replace titles or themes, and through which
        /// chapter thumbnails are saved at marker positions.
        /// </summary>
        public VCEGraphManager GraphManager { get; set; }

        /// <summary>
        /// With no project open the getter reports eDVD. The setter writes straight to the project
        /// data, so it needs an open project.
        /// </summary>
        public DiscFormat DiscFormatType
        {
            get
            {
                if (ProjectDataObj != null)
                {
                    IDSProjectData projData = ProjectDataObj as IDSProjectData;
                    return projData.DiscFormat;
                }
                return DiscFormat.eDVD;
            }
            set
            {
                IDSProjectData projData = ProjectDataObj as IDSProjectData;
                projData.DiscFormat = value;
            }
        }

        /// <summary>
        /// Reads false with no project open.
        /// </summary>
        public bool MenuLess
        {
            get
            {
                if (ProjectDataObj != null)
                {
                    IDSProjectData projData = ProjectDataObj as IDSProjectData;
                    return projData.MenuLess;
                }
                return false;
            }
            // The current work page's chapter toggle button is enabled exactly when the project
            // has menus. That button is updated before the flag is written to the project data.
            set
            {
                IDSProjectData projData = ProjectDataObj as IDSProjectData;
                var curPage = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as AdvancedDVDMakerViewModel;
                if (curPage != null)
                    curPage.ChapterToggleButtonIsEnabled = !value;
                projData.MenuLess = value;
            }
        }

        /// <summary>
        /// Delegates the file check to the proxy and converts its result to bool with
        /// Convert.ToBoolean.
        /// </summary>
        public bool IsMediaFileValid(string filepath)
        {
            return Convert.ToBoolean(projectUtilitiesProxy.IsMediaFileValid(filepath));
        }

        public bool IsAVCHDProject()
        {
            return ProjectType == MyDVDProjectType.AVCHDProject;
        }

        /// <summary>
        /// True only for an AVCHD project that currently has no menus.
        /// </summary>
        public bool IsAVCHDMenuLessProject()
        {
            return MenuLess && IsAVCHDProject();
        }

        /// <summary>
        /// Kept on this object, not read from project data. NewProjectAsync sets it from the
        /// requested type, and HandleProxyEvent sets it from the opened project's DiscFormat.
        /// ProjectDiscType, CreateRootMenu and the tree builders branch on it.
        /// </summary>
        public MyDVDProjectType ProjectType
        {
            get;
            set;
        }

        /// <summary>
        /// The project object is read through its IDSEncodingParams interface. The cast between
        /// AspectRatio and MyDVDAspectRatio relies on the two enums sharing numeric values. With no
        /// project open the getter reports 16:9.
        /// </summary>
        public MyDVDAspectRatio ProjectAspectRatio
        {
            get
            {
                if (ProjectDataObj != null)
                {
                    IDSEncodingParams encoParams = ProjectDataObj as IDSEncodingParams;
                    return (MyDVDAspectRatio)encoParams.AspectRatio;
                }
                return MyDVDAspectRatio.aspectratio_16x9;
            }
            set
            {
                IDSEncodingParams encodingParams = ProjectDataObj as IDSEncodingParams;
                encodingParams.AspectRatio = (AspectRatio)value;
            }
        }

        /// <summary>
        /// Unsaved-changes flag behind IsProjectChanged.
        /// </summary>
        private bool _IsProjectChanged = false;

        /// <summary>
        /// The only public way to raise the flag is SetProjectChanged. It is cleared by
        /// SaveProjecSync, CloseProject and the new, open and save completion messages in
        /// HandleProxyEvent.
        /// </summary>
        public bool IsProjectChanged
        {
            get { return _IsProjectChanged; }
            private set { _IsProjectChanged = value; }
        }

        /// <summary>
        /// Last disc type written through ProjectDiscType. It is compared against only while no
        /// project is open.
        /// </summary>
        private DiscType _ProjectDiscType = DiscType.DVD47;

        public DiscType ProjectDiscType
        {
            // Maps the stored disc size to a DiscType. The BD25 and BD50 sizes are shared by
            // Blu-ray and Ultra HD Blu-ray, so ProjectType decides between them: digm_BD50 with
            // UltraHDBlurayProject gives UHDBD50. A BD size under a DVD or AVCHD project type
            // falls through to UNKNOWN.
            get
            {
                IDSProjectData projData = ProjectDataObj as IDSProjectData;
                if (projData.DiscSize == DSProjectData.DiscSizeEnum.digm_dvd85)
                    return DiscType.DVD85;
                else if (projData.DiscSize == DSProjectData.DiscSizeEnum.digm_dvd47)
                    return DiscType.DVD47;
                else if (projData.DiscSize == DSProjectData.DiscSizeEnum.digm_dvd14)
                    return DiscType.DVD14;
                else if (projData.DiscSize == DSProjectData.DiscSizeEnum.digm_BD25 && ProjectType == MyDVDProjectType.BlurayProject)
                    return DiscType.BD25;
                else if (projData.DiscSize == DSProjectData.DiscSizeEnum.digm_BD50 && ProjectType == MyDVDProjectType.BlurayProject)
                    return DiscType.BD50;
                else if (projData.DiscSize == DSProjectData.DiscSizeEnum.digm_BD25 && ProjectType == MyDVDProjectType.UltraHDBlurayProject)
                    return DiscType.UHDBD25;
                else if (projData.DiscSize == DSProjectData.DiscSizeEnum.digm_BD50 && ProjectType == MyDVDProjectType.UltraHDBlurayProject)
                    return DiscType.UHDBD50;
                else if (projData.DiscSize == DSProjectData.DiscSizeEnum.digm_uhd_bluray_100)
                    return DiscType.UHDBD100;
                else if (projData.DiscSize == DSProjectData.DiscSizeEnum.digm_uhd_bluray_128)
                    return DiscType.UHDBD128;
                else
                    return DiscType.UNKNOWN;
            }
            set
            {
                // Compares with the size stored in the open project; with no project open, it
                // compares with the last value set through this property.
                if (ProjectDataObj == null ? value != _ProjectDiscType : value != ProjectDiscType)
                {
                    // Reverse mapping. UHDBD25 and UHDBD50 store the same sizes as BD25 and BD50,
                    // so reading the value back depends on ProjectType matching. A DiscType
                    // outside the listed cases leaves DiscSize untouched but is still recorded
                    // below.
                    IDSProjectData projData = ProjectDataObj as IDSProjectData;
                    if (value == DiscType.DVD85)
                        projData.DiscSize = DSProjectData.DiscSizeEnum.digm_dvd85;
                    else if (value == DiscType.DVD47)
                        projData.DiscSize = DSProjectData.DiscSizeEnum.digm_dvd47;
                    else if (value == DiscType.DVD14)
                        projData.DiscSize = DSProjectData.DiscSizeEnum.digm_dvd14;
                    else if (value == DiscType.BD25)
                        projData.DiscSize = DSProjectData.DiscSizeEnum.digm_BD25;
                    else if (value == DiscType.BD50)
                        projData.DiscSize = DSProjectData.DiscSizeEnum.digm_BD50;
                    else if (value == DiscType.UHDBD25)
                        projData.DiscSize = DSProjectData.DiscSizeEnum.digm_BD25;
                    else if (value == DiscType.UHDBD50)
                        projData.DiscSize = DSProjectData.DiscSizeEnum.digm_BD50;
                    else if (value == DiscType.UHDBD100)
                        projData.DiscSize = DSProjectData.DiscSizeEnum.digm_uhd_bluray_100;
                    else if (value == DiscType.UHDBD128)
                        projData.DiscSize = DSProjectData.DiscSizeEnum.digm_uhd_bluray_128;
                    _ProjectDiscType = value;
                }
            }
        }

        /// <summary>
        /// COM proxy through which all project creation, editing, saving and theming is done. It is
        /// created with the instance, so it exists before the constructor body runs.
        /// </summary>
        private ICDSProjectUtilitiesProxy projectUtilitiesProxy = new CDSProjectUtilitiesProxyClass();

        /// <summary>
        /// Set project changed flag.
        /// </summary>
        public void SetProjectChanged()
        {
            // Only raises the flag. Callers that need the UI refreshed also call
            // NotifyProjectChanged on the application controller.
            IsProjectChanged = true;
        }

        /// <summary>
        /// Create a new project of the given type.
        /// </summary>
        public void NewProjectAsync(MyDVDProjectType projType, string strThemeRootPath, string strThemeName, bool is16x9)
        {
            // Starts an asynchronous project creation. The project type is recorded first. The
            // proxy is then asked for a new project of the matching disc format with a main menu
            // and a 4:3 ratio. The project data and root menu are installed later, by the
            // new-project case in HandleProxyEvent.
            object retNewProjectObj = null;
            ProjectType = projType;
            var discFormatType = DiscFormat.eDVD;
            // Any type other than AVCHD, Blu-ray or Ultra HD Blu-ray falls back to the DVD disc
            // format.
            if (projType == MyDVDProjectType.AVCHDProject)
                discFormatType = DiscFormat.eAVCHD;
            else if (projType == MyDVDProjectType.BlurayProject)
                discFormatType = DiscFormat.eBDMV;
            else if (projType == MyDVDProjectType.UltraHDBlurayProject)
                discFormatType = DiscFormat.eUHDBR;

            retNewProjectObj = projectUtilitiesProxy.NewProject((int)discFormatType, (int)MyMenuType.menu_main, 0, (int)MyDVDAspectRatio.aspectratio_4x3);
            // The menu editor button is shown only when the current work page's view model is an
            // AdvancedDVDMakerViewModel.
            var winNormal = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as AdvancedDVDMakerViewModel;
            if (winNormal != null)
                winNormal.ShowMenuEditorButton = true;
        }

        /// <summary>
        /// Open project.
        /// </summary>
        /// <param name="projPath">path that the project file stored.</param>
        public object OpenProject(string projPath, bool bAsync)
        {
            // The flag is passed to the proxy as 1 or 0. When the opened project arrives, the
            // open-completed case in HandleProxyEvent installs it and derives ProjectType.
            return projectUtilitiesProxy.OpenProject(projPath, bAsync ? 1 : 0);
        }

        public void NotifyTitlesChanged()
        {
            // GetAllTitles returns null when the project has no titles, and then no event is
            // raised.
            DSProjectData.IDSTitle[] titles = GetAllTitles();
            if (titles != null)
            {
                foreach (var dsTitle in titles)
                {
                    // The handler is read again for each title, so nothing is built when there are
                    // no subscribers. One "add" event is raised per visible title.
                    var handler = UEDVDTitleChangedEvent;
                    if (handler != null)
                    {
                        // A title without a stored source falls back to the path its production
                        // reports, and both the event value and the wrapper carry that path.
                        string src = !string.IsNullOrEmpty(dsTitle.Source) ? dsTitle.Source : dsTitle.GetSourceFromProd();
                        IUEDVDTitle title = new UEDVDTitle(dsTitle);
                        title.Source = src;
                        handler(this, new TitleChangedEventArgs() 
                        {
                            ChangedAction = "add",
                            NewValue = src,
                            TitleObject = title
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Drops COM references on ptr until none remain. Marshal.Release returns the count after
        /// each release: a count of 3 goes 2, 1, 0 and the loop ends. If a release returns the same
        /// count as the one before, the loop stops so it cannot spin forever. Only the count from
        /// the first release is logged.
        /// </summary>
        private void InternalReleaseComObject(IntPtr ptr, string objId)
        {
            int nRet = Marshal.Release(ptr);
            System.Diagnostics.Debug.WriteLine("Reference Count before release " + nRet.ToString()
                + " for Object with id : " + objId);
            while (nRet > 0)
            {
                int nNextRet = Marshal.Release(ptr);
                if (nNextRet == nRet)
                {
                    return;
                }
                nRet = nNextRet;
            }
        }

        public void CloseProject()
        {
            // Order matters. The controller is told first and the preview graph is stopped.
            // ProjectWillBeClosedEvent is then raised while ProjectDataObj and MenuObj are still
            // set, so handlers can read the project before the references are dropped.
            _AppController.NotifyProjectClosed();
            TryToStopGraphManager();
            if (this.ProjectWillBeClosedEvent != null)
            {
                this.ProjectWillBeClosedEvent(this, new EventArgs());
            }

            this.ProjectDataObj = null;
            this.MenuObj = null;
            IsProjectChanged = false;
            // Forces a collection so that wrappers no longer referenced from here can be reclaimed
            // without waiting for the next natural collection.
            GC.Collect();
        }

        public void SaveProjecSync(string path)
        {
            // Only an existing file is overwritten. For a path that does not exist nothing is
            // saved and the changed flag is kept.
            if (File.Exists(path))
            {
                var dsProject = ProjectDataObj as IDSProjectData;
                // Clears the top 8 bits of Options before the magic marker is set again. For
                // example 0x12345678 becomes 0x00345678, and in the MagicDVD view the OR makes it
                // 0xF0345678, so a project saved from another view loses the marker.
                dsProject.Options = dsProject.Options & 0x00FFFFFF;
                if (this._AppController.CurrentWorkPageView == ViewMode.MagicDVD)
                    dsProject.Options |= (uint)DVDProjectManager.IS_MAGIC_PROJECT_TYPE;
                projectUtilitiesProxy.SaveProjectSync(ProjectDataObj, path);
                // Saved synchronously, so the flag can be cleared at once. SaveProject leaves that
                // to the save-completed message instead.
                IsProjectChanged = false;
            }
        }

        public void SaveProject(string path)
        {
            // Same Options handling as SaveProjecSync. This method does not clear
            // IsProjectChanged; the evtSaveProjectCompleted case in HandleProxyEvent does.
            var dsProject = ProjectDataObj as IDSProjectData;
            dsProject.Options = dsProject.Options & 0x00FFFFFF;
            if (this._AppController.CurrentWorkPageView == ViewMode.MagicDVD)
                dsProject.Options |= (uint)DVDProjectManager.IS_MAGIC_PROJECT_TYPE;
            projectUtilitiesProxy.SaveProject(ProjectDataObj, path);
        }

        public string GetCachedProjectPath()
        {
            // Fixed file name under the roaming application-data folder, so every call returns the
            // same path.
            string cachedProjPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Temp.dmsd";
            return cachedProjPath;
        }

        public void ValidateProject(object projData)
        {
            DVDBValidateDlg.IDVDBValidateDlgObj validator = new DVDBValidateDlg.CDVDBValidateDlgObjClass();
            // The main window's handle is passed so the validation dialog has an owner window.
            validator.Validate(UtilityFunction.GetAppWndHWnd().ToInt32(), projData, 1);
        }

        public bool IsMagicProject()
        {
            // All four top bits of Options must be set. For example 0xF0000001 counts as magic,
            // while 0x70000000 does not.
            return ((this.ProjectDataObj as DSProjectData.IDSProjectData).Options & DVDProjectManager.IS_MAGIC_PROJECT_TYPE) == DVDProjectManager.IS_MAGIC_PROJECT_TYPE;
        }

        public void GetProjectConfig(out bool maintainBtnAspectRatio, out bool defaultForNewProd, out bool isNTSCStandard)
        {
            // Reads the stored preferences, then checks the NTSC preference against the open
            // project's TV standard. If they disagree, for example the preference says NTSC and
            // the project is PAL, the out value is flipped and the corrected preferences are
            // written back. The caller therefore sees the project's standard. A standard that is
            // neither PAL nor NTSC leaves the preference as stored.
            projectUtilitiesProxy.GetProjectConfig(out maintainBtnAspectRatio, out defaultForNewProd, out isNTSCStandard);
            TVStandard tvStandard = (ProjectDataObj as IDSProjectData).TVStandard;
            if ((isNTSCStandard && tvStandard == TVStandard.PAL)
                || (!isNTSCStandard && tvStandard == TVStandard.NTSC))
            {
                isNTSCStandard = !isNTSCStandard;
                projectUtilitiesProxy.PutProjectConfig(maintainBtnAspectRatio, defaultForNewProd, isNTSCStandard);
            }
        }

        public void PutProjectConfig(bool maintainBtnAspectRatio, bool defaultForNewProd, bool isNTSCStandard)
        {
            // Writes the preferences and applies the chosen standard to the open project, so the
            // two stay in step.
            projectUtilitiesProxy.PutProjectConfig(maintainBtnAspectRatio, defaultForNewProd, isNTSCStandard);
            (ProjectDataObj as IDSProjectData).TVStandard =
                isNTSCStandard ? TVStandard.NTSC : TVStandard.PAL;
        }

        /// <summary>
        /// Adds a media file as a title and links a new button to it. dsMenuButtonObjID names a
        /// button whose linked menu receives the new button; 0 or an unknown ID targets the root
        /// menu. A full project throws UETitlesReachLimitedException and an add the proxy rejects
        /// returns null. On success the result is an object[] of four IDs, with 0 for anything not
        /// created.
        /// </summary>
        public object AddTitleToProject(string fileName, int dsMenuButtonObjID, bool notifyProjectChanged, bool bAutoCreateSubMenu = true, bool bNotifyTitleAdded = true)
        {
            var maxTitles = (ProjectDataObj as IDSProjectData).TitleCount;
            // TitleCount includes private titles, which GetAllTitles hides. A project that already
            // holds 98 titles of any kind refuses the next one.
            if (maxTitles >= 98)
            {
                string strErrorMsg = _AppController.GetStringResource("Outof_Titles_Message");
                throw new UETitlesReachLimitedException(strErrorMsg);
            }
            // The preview graph is stopped before the project's titles change.
            TryToStopGraphManager();
            object retTitleObj = null;
            try
            {
                retTitleObj = projectUtilitiesProxy.AddTitle(ProjectDataObj, fileName, 0);
            }
            catch (Exception)
            {
                // The extension test ignores case, so ".MOV" also matches. Only such files get a
                // message; other failures return null silently.
                if (string.Compare(Path.GetExtension(fileName), ".mov", true) == 0)
                    MessageBox.Show(Application.Current.MainWindow, string.Format(_AppController.GetStringResource("Template_Designer_ImportFile_Invalid"), Path.GetFileName(fileName)));
                return null;
            }
            IDSTitle retDSTitle = retTitleObj as IDSTitle;
            // The new title is named after the file without its extension, so "C:\clips\Beach.mp4"
            // becomes "Beach".
            projectUtilitiesProxy.SetDisplayName(retTitleObj, Path.GetFileNameWithoutExtension(fileName));
            // FindObjectByID returns null for ID 0 or an unknown ID, which sends the button to the
            // root menu. GetRootMenu is itself null while the project is menu-less.
            object btnParentMenu = FindObjectByID(dsMenuButtonObjID);

            object dsMenu = null;
            if (btnParentMenu == null)
                dsMenu = GetRootMenu();
            else
                dsMenu = projectUtilitiesProxy.GetLinkedMenu(btnParentMenu);

            object submenu = null;
            object submenuObjLinkedMenu = null;
            // The flag is passed to the proxy as 1 or 0. When the proxy also creates a submenu, it
            // comes back through submenu, and positioning then works on the menu linked to that
            // submenu button instead of the target menu.
            var submenuObj = projectUtilitiesProxy.AddLinkButton(dsMenu, retTitleObj, bAutoCreateSubMenu ? 1 : 0, out submenu);//submenu creation
            IDSMenuButton retDSMenuButton = submenuObj as IDSMenuButton;
            if (submenu != null)
            {
                submenuObjLinkedMenu = projectUtilitiesProxy.GetLinkedMenu(submenu) as DSProjectData.IDSMenu;
                uint ut = (submenuObjLinkedMenu as DSProjectData.IDSMenu).Tag;
                // A menu with predefined button slots places the new button in the first free
                // slot. A menu without them has all its buttons rearranged by the proxy.
                if (IsButtonPositionDefined(submenuObjLinkedMenu))
                    SetPositionOfButton(submenuObj, submenuObjLinkedMenu);
                else
                    projectUtilitiesProxy.LayoutArrangeButtons(submenuObjLinkedMenu, false);
            }
            else
            {
                if (IsButtonPositionDefined(dsMenu))
                    SetPositionOfButton(submenuObj, dsMenu);
                else
                    projectUtilitiesProxy.LayoutArrangeButtons(dsMenu, false);
            }
            SetProjectChanged();
            // Callers adding many titles pass false and notify once at the end, as
            // AddTitlesToProject does.
            if (notifyProjectChanged)
                (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();

            // The delegate is copied to a local, so a subscriber removed between the test and the
            // call cannot cause a null invocation.
            var tempEvent = UEDVDTitleChangedEvent;
            if (tempEvent != null && bNotifyTitleAdded)
            {
                var title = new UEDVDTitle(retDSTitle);
                tempEvent.Invoke(this, new TitleChangedEventArgs()
                {
                    ChangedAction = "add",
                    NewValue = fileName,
                    TitleObject = title
                });
            }

            // Fixed order: title ID, new button ID, submenu button ID, and the ID of the menu that
            // button links to. TransferTitleWithChapterPoints reads index 0 as the title ID.
            return new object[]
                {
                    retDSTitle == null ? 0 : (retDSTitle as DSProjectData.IDSTitle).ID,
                    retDSMenuButton == null ? 0 : (retDSMenuButton as DSProjectData.IDSMenuButton).ID,
                    submenu == null ? 0 :(submenu as DSProjectData.IDSMenuButton).ID,
                    submenuObjLinkedMenu == null ? 0 :(submenuObjLinkedMenu as DSProjectData.IDSMenu).ID
                };

        }

        /// <summary>
        /// Lighter overload: no title limit check, no menu button, no events and no changed flag.
        /// It returns the new title's ID, or 0 when the proxy rejects the file.
        /// </summary>
        public int AddTitleToProject(string fileName)
        {
            int iRet = 0;
            object retTitleObj = null;
            try
            {
                retTitleObj = projectUtilitiesProxy.AddTitle(ProjectDataObj, fileName, 0);
            }
            catch (Exception)
            {
                if (string.Compare(Path.GetExtension(fileName), ".mov", true) == 0)
                    MessageBox.Show(Application.Current.MainWindow, string.Format(_AppController.GetStringResource("Template_Designer_ImportFile_Invalid"), Path.GetFileName(fileName)));
                return iRet;
            }
            IDSTitle retDSTitle = retTitleObj as IDSTitle;
            projectUtilitiesProxy.SetDisplayName(retTitleObj, Path.GetFileNameWithoutExtension(fileName));
            return retDSTitle.ID;
        }

        /// <summary>
        /// Builds an unattached title node from a title ID. The content thumbnail and aspect ratio
        /// come from the title's source file, and the node reuses the parent's node thumbnail, so
        /// parentTreeItem must not be null. DSMenuNodeData holds the title ID here, whereas
        /// CreateDVDMenuTreeItemDataFromDSData stores the button ID.
        /// </summary>
        public UEDVDMenuTreeItemData CreateTitleItem(UEDVDMenuTreeItemData parentTreeItem, int dsTitleID)
        {
            IUEDVDTitle title = null;
            object dsTitleObj = this.FindObjectByID(dsTitleID);
            title = new UEDVDTitle(dsTitleObj);
            UEDVDMenuTreeItemData newItem = new UEDVDMenuTreeItemData(parentTreeItem, title.Label);
            newItem.ContentThumbnail = Inst.GetImageSourceByPath(title.Source);
            newItem.VideoAspectRatio = Inst.GetVideoAspectRatio(title.Source);
            newItem.NodeThumbnail = parentTreeItem.NodeThumbnail;
            newItem.DSMenuNodeType = UEDVDMenuTreeNodeType.TitleNode;
            newItem.DSMenuNodeData = dsTitleID;
            return newItem;
        }

        public void RemoveTitleFormProject(int titleId)
        {
            // Nothing is removed unless the ID resolves to a title, so a button or menu ID is
            // ignored.
            IDSTitle title2Delete = projectUtilitiesProxy.FindByID(this.ProjectDataObj, titleId) as IDSTitle;
            if (title2Delete != null)
            {
                projectUtilitiesProxy.RemoveTitle(ProjectDataObj, titleId);
                (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();
            }
        }

        /// <summary>
        /// Returns the ID of a menu, button or title, and 0 for null or any other object.
        /// </summary>
        public int GetObjectIDFromDSData(object dsObject) 
        {
            int id = 0;
            if (dsObject is IDSMenu)
            {
                id = (dsObject as IDSMenu).ID;
            }
            else if (dsObject is IDSMenuButton)
            {
                id = (dsObject as IDSMenuButton).ID;
            }
            else if (dsObject is IDSTitle) 
            {
                id = (dsObject as IDSTitle).ID;
            }

            return id;
        }

        public void RemoveButtonFromProject(int dsParentMenuObjID, int dsButtonID, bool bNotifyTitleRemoved = true)
        {
            // An ID of 0, or one that does not resolve to a button, makes the call a no-op.
            if (dsButtonID == 0)
                return;
            var btnToDelete = this.FindObjectByID(dsButtonID) as IDSMenuButton;
            if (btnToDelete == null)
                return;

            // The linked title is fetched before the button is deleted, so the "delete" event can
            // still describe it afterwards.
            object dsTitle2Delete = projectUtilitiesProxy.GetLinkedTitle(btnToDelete);
            projectUtilitiesProxy.DeleteButton(ProjectDataObj, btnToDelete);

            // The parent ID names the button that links to the menu holding the deleted button; 0
            // or an unknown ID means the root menu. That menu is rearranged only when it has no
            // predefined slots, so slot-based layouts keep their remaining buttons in place.
            object btnParentMenu = FindObjectByID(dsParentMenuObjID);
            if (btnParentMenu == null)
            {
                if (!(IsButtonPositionDefined(GetRootMenu())))
                    projectUtilitiesProxy.LayoutArrangeButtons(this.GetRootMenu(), false);
            }
            else
            {
                if (!(IsButtonPositionDefined(projectUtilitiesProxy.GetLinkedMenu(btnParentMenu))))
                    projectUtilitiesProxy.LayoutArrangeButtons(projectUtilitiesProxy.GetLinkedMenu(btnParentMenu), false);
            }
            SetProjectChanged();
            (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();

            // The "delete" title event is raised only when the removed button was linked to a
            // title.
            if (dsTitle2Delete != null)
            {
                var tempEvent = this.UEDVDTitleChangedEvent;
                if (tempEvent != null && bNotifyTitleRemoved)
                {
                    UEDVDTitle title = new UEDVDTitle(dsTitle2Delete);
                    tempEvent.Invoke(this, new TitleChangedEventArgs()
                    {
                        ChangedAction = "delete",
                        TitleObject = title
                    });
                }
            }
        }

        public void DeleteSubmenufromSubmenu(int parentMenuID, int deletedMenuID, bool bAutoCreateSubmenu = true, bool bRaiseProjectChangedEvent = true)
        {
            // parentMenuID is resolved as an object whose linked menu holds the button; 0 or an
            // unknown ID falls back to the root menu. The object found for deletedMenuID is
            // deleted through the proxy, and the menu is always rearranged afterwards.
            var parentObj = this.FindObjectByID(parentMenuID);
            var menuShouldRemove = parentObj == null ? this.GetRootMenu() as IDSMenu : projectUtilitiesProxy.GetLinkedMenu(parentObj) as IDSMenu;
            if (menuShouldRemove != null)
            {
                var btnToDelete = this.FindObjectByID(deletedMenuID);
                if (btnToDelete != null)
                {
                    projectUtilitiesProxy.DeleteButton(ProjectDataObj, btnToDelete);
                    projectUtilitiesProxy.LayoutArrangeButtons(menuShouldRemove, false);
                    SetProjectChanged();
                    if (bRaiseProjectChangedEvent)
                    {
                        (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();
                    }
                }
            }
        }

        public void DeleteRootMenu()
        {
            // After the root menu is deleted, MenuLess is set, which also disables the chapter
            // toggle. The current page's view model must be an AdvancedDVDMakerViewModel, or the
            // last line throws.
            object rootMenu = GetRootMenu();
            
            projectUtilitiesProxy.DeleteRootMenu(rootMenu);
            MenuLess = true;
            var curPage = _AppController.ViewManager.GetViewModel(_AppController.CurrentWorkPageView) as AdvancedDVDMakerViewModel;
            curPage.ShowMenuEditorButton = false;
        }

        /// <summary>
        /// Recreates a root menu with the disc format matching ProjectType, names it with the
        /// localised default label, turns on motion for all menus and stores it in MenuObj. DVD is
        /// the fallback format, as in NewProjectAsync.
        /// </summary>
        public void CreateRootMenu()
        {
            var disFormat = DiscFormat.eDVD;
            if (ProjectType == MyDVDProjectType.AVCHDProject)
                disFormat = DiscFormat.eAVCHD;
            else if (ProjectType == MyDVDProjectType.BlurayProject)
                disFormat = DiscFormat.eBDMV;
            else if (ProjectType == MyDVDProjectType.UltraHDBlurayProject)
                disFormat = DiscFormat.eUHDBR;
            projectUtilitiesProxy.CreateRootMenu(ProjectDataObj, (int)disFormat);

            var mainMenu = projectUtilitiesProxy.GetRootMenu(ProjectDataObj);
            IDSMenu retDSMenu = mainMenu as IDSMenu;

            projectUtilitiesProxy.SetDisplayName(mainMenu, _AppController.GetStringResource("Default_RootMenu_Label"));
            projectUtilitiesProxy.MakeAllMotion(ProjectDataObj, true);
            MenuObj = mainMenu;
        }

        /// <summary>
        /// Gives a menu-less project its menus back and rebuilds the editor tree in the view model.
        /// MenuLess is cleared after the root menu exists, so the chapter toggle is re-enabled. The
        /// tree mirrors CreateDVDMenuTreeFromProject: AVCHD uses the root menu node as the top,
        /// while other formats hang it under an intro node that shows the intro video when one
        /// exists.
        /// </summary>
        public void restoreToUnMenuLess(AdvancedDVDMakerViewModel adVM)
        {
            if (MenuLess)
            {
                CreateRootMenu();
            }
            MenuLess = false;
            var rootMenu = MenuObj as IDSMenu;
            // The intro node is a placeholder until an intro title fills in its thumbnails and
            // label.
            var nodeIntro = new UEDVDMenuTreeItemData(null, string.Empty);
            nodeIntro.DSMenuNodeType = UEDVDMenuTreeNodeType.IntroNode;
            nodeIntro.HasBeenSetData = false;


            var rootMenuItem = CreateDVDMenuTreeFromProject(null, 0, rootMenu.ID);
            if (rootMenuItem!=null)
            {
                rootMenuItem.DSMenuNodeType = UEDVDMenuTreeNodeType.RootNode;
                if (ProjectType == MyDVDProjectType.AVCHDProject)
                {
                    // AVCHD projects have no intro node, so the root menu node itself becomes the
                    // tree's top.
                    nodeIntro = rootMenuItem;
                }
                else
                {
                    nodeIntro.SubMenus.Add(rootMenuItem);
                    rootMenuItem.ParentNode = nodeIntro;
                    var introTitle = GetIntroTitle();
                    if (introTitle != null)
                    {
                        string introSource = string.IsNullOrEmpty(introTitle.Source) ? introTitle.GetSourceFromProd() : introTitle.Source;
                        nodeIntro.NodeThumbnail = GetImageSourceByPath(introSource);
                        nodeIntro.ContentThumbnail = GetImageSourceByPath(introSource);
                        nodeIntro.HasBeenSetData = true;
                        nodeIntro.NodeTitle = _AppController.GetStringResource("Intro_Video_Label");
                    }
                }

            }
            // The old tree is replaced wholesale, and the root menu node is selected so the editor
            // opens on it.
            adVM.DVDMenuTreeRootNode.Clear();
            adVM.DVDMenuTreeRootNode.Add(nodeIntro);
            
            // notice the viewModel
            adVM.SelectedMenuTreeNode = rootMenuItem;
            adVM.ShowMenuEditorButton = true;
        }

        /// <summary>
        /// Removes a button from the menu linked to dsParentMenuButtonID, or from the root menu
        /// when that ID is 0 or unknown, and returns whatever the proxy's RemoveButton returns. The
        /// proxy then rearranges the menu it reports as linked to that parent menu, if any. The
        /// changed flag and notification fire whenever a parent menu was found, even if the button
        /// ID did not resolve.
        /// </summary>
        public object RemoveButtonFromMenu(int dsParentMenuButtonID, int dsButtonID, bool bAutoCreateSubMenu = true)
        {
            object ret = null;
            object parentMenuButton = FindObjectByID(dsParentMenuButtonID);

            object parentMenu = null;
            if (parentMenuButton == null)
            {
                parentMenu = GetRootMenu();
            }
            else 
            {
                parentMenu = projectUtilitiesProxy.GetLinkedMenu(parentMenuButton);
            }

            // remove button by id
            if (parentMenu != null)
            {
                var btnToDelete = FindObjectByID(dsButtonID);
                if (btnToDelete != null)
                {
                    ret = projectUtilitiesProxy.RemoveButton(ProjectDataObj, parentMenu, btnToDelete);

                    object linkedMenu = projectUtilitiesProxy.GetLinkedMenu(parentMenu);
                    if (linkedMenu != null)
                        projectUtilitiesProxy.LayoutArrangeButtons(linkedMenu, false);
                }
                SetProjectChanged();
                (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();    
            }
            return ret;
        }

        /// <summary>
        /// Links an existing title (isTitle true) or an existing menu to a new button on the
        /// parent's linked menu, or on the root menu for 0 or an unknown ID. Linked menus get the
        /// fixed label "sub menu". The result mirrors AddTitleToProject's array, except that index
        /// 0 echoes the given ID. This method neither raises the changed flag nor notifies the
        /// controller.
        /// </summary>
        public object LinkButtonToMenu(int dsParentMenuButtonID, int dsMenuOrTitleID, bool isTitle = true, bool bAutoCreateSubMenu = true)
        {
            object ret = null;
            object parentMenuButton = FindObjectByID(dsParentMenuButtonID);

            object parentMenu = null;
            if (parentMenuButton == null)
            {
                parentMenu = GetRootMenu();
            }
            else
            {
                parentMenu = projectUtilitiesProxy.GetLinkedMenu(parentMenuButton);
            }
            object retMenu = null;
            object retMenuButton = null;
            object objectInProject = FindObjectByID(dsMenuOrTitleID);

            object newRetMenuButton = null;
            if (parentMenu != null)
            {
                if (parentMenu != null)
                {
                    if (isTitle)
                    {
                        newRetMenuButton = projectUtilitiesProxy.AddLinkButton(parentMenu, objectInProject, bAutoCreateSubMenu ? 1 : 0, out retMenuButton);//submenu creation
                    }
                    else
                    {
                        newRetMenuButton = projectUtilitiesProxy.LinkSubMenu(objectInProject, parentMenu, bAutoCreateSubMenu ? 1 : 0, out retMenuButton);
                        projectUtilitiesProxy.SetDisplayName(newRetMenuButton, "sub menu");
                    }

                    if (retMenuButton != null)
                    {
                        retMenu = projectUtilitiesProxy.GetLinkedMenu(retMenuButton);
                    }

                    // The parent menu's linked menu, as reported by the proxy, is rearranged
                    // whether or not a submenu was created.
                    projectUtilitiesProxy.LayoutArrangeButtons(projectUtilitiesProxy.GetLinkedMenu(parentMenu), false);
                }
            }

            return new object[]
                {
                    dsMenuOrTitleID,
                    newRetMenuButton == null ? 0 : (newRetMenuButton as IDSMenuButton).ID,
                    retMenuButton == null ? 0 : (retMenuButton as IDSMenuButton).ID,
                    retMenu == null ? 0 : (retMenu as IDSMenu).ID
                };
        }

        /// <summary>
        /// Adds files one at a time on thread-pool threads. Each add is awaited before the next
        /// starts, so the proxy is never called concurrently from this loop. When the last file has
        /// been tried, a single "add" event carries all new titles in its Titles list instead of
        /// TitleObject.
        /// </summary>
        public async Task AddTitlesToProjectFromMagicAsync(List<string> fileNames)
        {
            if (fileNames != null)
            {
                List<IDSTitle> titles = new List<IDSTitle>();
                // This don't raise project changed event, so project data was changed,
                // it will not prompt the save project hint when exit the app.
                TryToStopGraphManager();

                foreach (var str in fileNames)
                {
                    var tt = await Task.Run<IDSTitle>(() =>
                    {
                        object retTitleObj = null;
                        IDSTitle ret = null;
                        try
                        {
                            // The limit is checked before every file, so titles added earlier in
                            // the loop count toward the 98.
                            var maxTitles = (ProjectDataObj as IDSProjectData).TitleCount;
                            if (maxTitles >= 98)
                            {
                                string strErrorMsg = _AppController.GetStringResource("Outof_Titles_Message");
                                throw new UETitlesReachLimitedException(strErrorMsg);
                            }
                            retTitleObj = projectUtilitiesProxy.AddTitle(ProjectDataObj, str, 0);
                        }
						catch (UETitlesReachLimitedException ex)
						{
							// The limit exception is rethrown so it leaves the task and ends the
							// awaiting loop. Files after that point are not added, and neither the
							// batch event nor the notification is raised. The general catch below
							// would otherwise swallow it.
							throw ex;
						}
                        catch (Exception)
                        {
                            // Any other failure skips that file, with a message only for .mov
                            // files, and the loop goes on.
                            if (string.Compare(Path.GetExtension(str), ".mov", true) == 0)
                                MessageBox.Show(string.Format(_AppController.GetStringResource("Template_Designer_ImportFile_Invalid"), Path.GetFileName(str)));
                            return null;
                        }
                        ret = retTitleObj as IDSTitle;
                        projectUtilitiesProxy.SetDisplayName(retTitleObj, Path.GetFileNameWithoutExtension(str));
                        return ret;
                    });
                    if (tt != null)
                        titles.Add(tt);
                }
                var tempEvent = UEDVDTitleChangedEvent;
                if (tempEvent != null)
                {
                    TitleChangedEventArgs arg = new TitleChangedEventArgs()
                    {
                        ChangedAction = "add",
                        Titles = new List<IUEDVDTitle>()
                    };
                    foreach (IDSTitle t in titles)
                    {
                        arg.Titles.Add(new UEDVDTitle(t));
                    }
                    tempEvent.Invoke(this, arg);
                }
                (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();


            }
        }

        /// <summary>
        /// Contains no await, so the caller's thread does all the work. The title gets no menu
        /// button. The wrapper around dsTitle is released after the UEDVDTitle result is built from
        /// it. A COMException on a .mov file shows a message and becomes
        /// UEInstallQuickTimePlayerException; other COM errors are rethrown.
        /// </summary>
        public async Task<IUEDVDTitle> AddTitleToProjectOnlyAsync(string titleFile, bool bRaiseProjectChangedNotify = true)
        {
            try
            {
                var dsTitleObj = projectUtilitiesProxy.AddTitle(ProjectDataObj, titleFile, 0);
                var dsTitle = dsTitleObj as IDSTitle;
                projectUtilitiesProxy.SetDisplayName(dsTitleObj, Path.GetFileNameWithoutExtension(titleFile));
                if (bRaiseProjectChangedNotify)
                {
                    (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();
                }
                var result = new UEDVDTitle(dsTitle);
                if (dsTitle != null)
                {
                    Marshal.ReleaseComObject(dsTitle);
                }
                return result;
            }
            catch (COMException ex)
            {
                if (string.Compare(Path.GetExtension(titleFile), ".mov", true) == 0)
                {
                    MessageBox.Show(Application.Current.MainWindow, 
                        string.Format(_AppController.GetStringResource("Template_Designer_ImportFile_Invalid"), 
                        Path.GetFileName(titleFile)));
                    throw new UEInstallQuickTimePlayerException();
                }
                else
                    throw ex;

            }
        }

		
		/// <summary>
		/// Remove title from project and raise it did removed event.
		/// </summary>
		/// <param name="titleWithID"></param>
		public async Task RemoveTitleFromProjectAsync(int titleWithID, bool bRaiseProjectChangedNotify = true)
		{
			// The lookup, removal and optional notification run on a thread-pool thread. An ID
			// that does not resolve to a title removes nothing and sends no notification.
			await Task.Run(() =>
				{
					IDSTitle title2Delete = projectUtilitiesProxy.FindByID(ProjectDataObj, titleWithID) as IDSTitle;
					if (title2Delete != null)
					{
						projectUtilitiesProxy.RemoveTitle(ProjectDataObj, titleWithID);
						if (bRaiseProjectChangedNotify)
						{
							(System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();
						}
					}
				});
		}

        /// <summary>
        /// Rebuilds the root menu from a list of (title ID, name) pairs. The existing title and
        /// submenu buttons are cleared first. Then, in list order, each found title is optionally
        /// renamed and linked to a new root-menu button, with automatic submenu creation on, and
        /// the button is placed in a free predefined slot or the menu is rearranged. The list order
        /// therefore becomes the button order.
        /// </summary>
        public async void PrepareProjectFromMagic(List<KeyValuePair<int, string>> titlesWithId, bool bSetEmptyStringForSubMenus = true)
        {
            var rootMenu = GetRootMenu() as IDSMenu;
            // Clearing first means a second run replaces the buttons rather than adding a
            // duplicate set.
            ClearProjectMenuAndButtonsForMagic(rootMenu);
            foreach (var item in titlesWithId)
            {
                IDSTitle title = projectUtilitiesProxy.FindByID(ProjectDataObj, item.Key) as IDSTitle;
                if (title != null)
                {
                    // An empty or null name keeps the title's current name.
                    if (!string.IsNullOrEmpty(item.Value))
                    {
                        projectUtilitiesProxy.SetDisplayName(title, item.Value);
                    }

                    object retMenuButton;
                    var retBtn = projectUtilitiesProxy.AddLinkButton(rootMenu, title, 1, out retMenuButton);//submenu creation

                    if (retMenuButton != null)
                    {
                        var m = projectUtilitiesProxy.GetLinkedMenu(retMenuButton);
                        if (IsButtonPositionDefined(m))
                            SetPositionOfButton(retBtn, m);
                        else
                            projectUtilitiesProxy.LayoutArrangeButtons(m, false);
                        // When the proxy created a submenu for this title, its name and text
                        // element are blanked while bSetEmptyStringForSubMenus is true.
                        if (m != null & bSetEmptyStringForSubMenus)
                        {
                            RenameProjectNodeTitle((m as IDSMenu).ID, string.Empty);
                            IDSMenuText textObj = projectUtilitiesProxy.GetTextElementOnMenuOrButton(m) as IDSMenuText;
                            textObj.String = string.Empty;
                        }
                    }
                    else
                    {
                        if (IsButtonPositionDefined(rootMenu))
                            SetPositionOfButton(retBtn, rootMenu);
                        else
                            projectUtilitiesProxy.LayoutArrangeButtons(rootMenu, false);
                    }
                }
            }
        }

        /// <summary>
        /// Empties a menu tree recursively. A command button linked to a title is removed from the
        /// menu and deleted. A command button linked to a menu is emptied depth-first, and then the
        /// linked menu object is deleted. A Next navigation button is deleted. Any other button
        /// type, such as Prev, Home, Up or chapter index, is left in place.
        /// </summary>
        private void ClearProjectMenuAndButtonsForMagic(IDSMenu oMenu)
        {
            if (oMenu != null)
            {
                var btns = (projectUtilitiesProxy.GetAllButtons(oMenu) as IEnumerable);
                if (btns != null)
                {
                    foreach (var btnObj in btns)
                    {
                        var btn = btnObj as IDSMenuButton;
                        // The tag must equal one button type exactly; combined tags match no
                        // branch and are kept.
                        if ((uint)btn.Tag == (uint)ButtonTypes.ButtonType_Command)
                        {
                            if (projectUtilitiesProxy.GetLinkedTitle(btn) != null)
                            {// if it's a title button, remove it.
                                projectUtilitiesProxy.RemoveButton(ProjectDataObj, oMenu, btn);
                                projectUtilitiesProxy.DeleteButton(ProjectDataObj, btn);
                            }
                            else
                            {
                                var linkedMenu = projectUtilitiesProxy.GetLinkedMenu(btn) as IDSMenu;
                                if (linkedMenu != null)
                                {
                                    this.ClearProjectMenuAndButtonsForMagic(linkedMenu);
                                    // Just remove the menu button which linked to a menu.
                                    projectUtilitiesProxy.DeleteButton(ProjectDataObj, linkedMenu);
                                }
                            }
                        }
                        else if ((uint)btn.Tag == (uint)ButtonTypes.ButtonType_Next)
                        {
                            // Just remove the navigation button which link to the submenu.
                            projectUtilitiesProxy.DeleteButton(ProjectDataObj, btn);
                        }
                    }
                }
            }
        }

        public void AddTitlesToProject(List<string> fileNames)
        {
            // A null or empty list returns without notifying.
            if (fileNames == null || fileNames.Count == 0)
                return;
            // MenuObj must hold a menu, or this cast throws even before any title is added.
            int rootMenuId = (this.MenuObj as IDSMenu).ID;
            foreach (string s in fileNames)
            {
                // Each add skips its own notification, and one notification follows the loop. A
                // limit exception from AddTitleToProject ends the loop before that notification.
                var title = AddTitleToProject(s, rootMenuId, false);
            }
            (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();
        }

        /// <summary>
        /// Creates a new main-type menu named "sub menu" and links it through a new button on the
        /// parent's linked menu, or on the root menu when the ID is 0. The new button is placed in
        /// a free predefined slot or the menu is rearranged. The button is labelled only if the
        /// proxy allows text on it. The result holds the new menu ID, its link button ID, an extra
        /// button ID and that button's menu ID, with 0 for anything not created.
        /// </summary>
        public object[] AddSubMenuToProject(int dsParentMenuButtonObjID, bool bAutoCreateSubMenu = true)
        {
            TryToStopGraphManager();
            object retMenuButton = null;
            object retNewMenu = null;
            object submenuObj = projectUtilitiesProxy.AddMenu(ProjectDataObj, (uint)MenuTypes.MenuType_Main, 0xffffffff);
            IDSMenu retDSMenu = submenuObj as IDSMenu;
            projectUtilitiesProxy.SetDisplayName(submenuObj, "sub menu");
            object parentMenu = null;
            // Only ID 0 selects the root menu. A non-zero ID that does not resolve leaves
            // parentMenu null.
            if (dsParentMenuButtonObjID == 0)
                parentMenu = GetRootMenu();
            else
            {
                object parentMenuBtn = FindObjectByID(dsParentMenuButtonObjID);
                if (parentMenuBtn != null)
                {
                    parentMenu = projectUtilitiesProxy.GetLinkedMenu(parentMenuBtn);
                }
            }

            var submenuBtnObj = projectUtilitiesProxy.LinkSubMenu(submenuObj, parentMenu, bAutoCreateSubMenu ? 1 : 0, out retMenuButton);
            if (retMenuButton != null)
            {
                retNewMenu = projectUtilitiesProxy.GetLinkedMenu(retMenuButton);
                if (IsButtonPositionDefined(retNewMenu))
                    SetPositionOfButton(submenuBtnObj, retNewMenu);
                else
                    projectUtilitiesProxy.LayoutArrangeButtons(retNewMenu, false);
            }
            else
            {
                if (IsButtonPositionDefined(parentMenu))
                    SetPositionOfButton(submenuBtnObj, parentMenu);
                else
                    projectUtilitiesProxy.LayoutArrangeButtons(parentMenu, false);
            }
            bool bCanAttachText = false;
            // Some button styles cannot carry text, so the proxy is asked before a label is
            // attached.
            projectUtilitiesProxy.AllowTextOnButton(submenuBtnObj, out bCanAttachText);
            if (bCanAttachText)
                projectUtilitiesProxy.SetDisplayName(submenuBtnObj, "sub menu");

            (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();
            SetProjectChanged();

            // IDs are read before the wrappers are released, because a runtime callable wrapper
            // cannot be used after Marshal.ReleaseComObject.
            object[] retInfo = new object[]
                {
                    retDSMenu == null ? 0 : retDSMenu.ID,
                    submenuBtnObj == null ? 0 :(submenuBtnObj as DSProjectData.IDSMenuButton).ID,
                    retMenuButton == null ? 0 :(retMenuButton as DSProjectData.IDSMenuButton).ID,
                    retNewMenu == null ? 0 :(retNewMenu as IDSMenu).ID
                };
            // Each wrapper is released here, so the underlying COM objects lose this reference now
            // instead of at the next garbage collection.
            if (retDSMenu != null)
            {
                Marshal.ReleaseComObject(retDSMenu);
            }
            if (submenuBtnObj != null)
            {
                Marshal.ReleaseComObject(submenuBtnObj);
            }
            if (retNewMenu != null)
            {
                Marshal.ReleaseComObject(retNewMenu);
            }
            if (retMenuButton != null)
            {
                Marshal.ReleaseComObject(retMenuButton);
            }

            return retInfo;
        }

        /// <summary>
        /// Sets up chapters for the title behind a title button. With no chapterPoints,
        /// ChapterEditingEvent lets the UI edit chapters interactively and later build the menu
        /// through MakeChapterMenu. With points, markers are added at once and the proxy starts
        /// building the chapter menu in the background; when bTransitionTitleWithChapter is true
        /// the editing event is raised as well. The result is always null, and action runs when
        /// HandleProxyEvent receives the menu-done message.
        /// </summary>
        public object AddOrEditChapterMenu(int dsTitleButtonID, Action action,
            IList<KeyValuePair<string, double>> chapterPoints = null, IList<ChapterItem> chaps = null, bool bTransitionTitleWithChapter = false)
        {
            // Adds a chapter marker for each point and saves a thumbnail through the preview
            // graph. A point at 0 seconds is skipped and stays in the list. A point that fails is
            // collected, its matching ChapterItem is removed from chaps, and the point is dropped
            // from the list after the loop. For points 0, 12.5 and 30 where 30 fails, the list
            // ends as 0 and 12.5.
            Action<IList<KeyValuePair<string, double>>, object> addChapterAction = (ar, product) => 
            {
                ChapterDetectionDlgClass _ChapterDetectHelper = new ChapterDetectionDlgClass();
                var markers = product as IMarker;
                List<KeyValuePair<string, double>> worked = new List<KeyValuePair<string, double>>(10);
                foreach (var ckp in ar)
                {
                    try
                    {
                        if (ckp.Value == 0)
                            continue;
                        int res = markers.MarkerAdd(ckp.Value, eMarkerType.mrkCHAPTER_POINT, tagENM_MARKER_STATE.enStateNormal);
                        _ChapterDetectHelper.SaveChapterThumbnail(GraphManager, ckp.Value);
                        tagMarker outVal;
                        markers.MarkerGetByID(res, out outVal);
                        Debug.WriteLine("marker");
                    }
                    catch (Exception ex)
                    {
                        Debug.WriteLine("Adding chapter failed: " + ex.Message);
                        // chaps may be null when only points were passed; then there is no
                        // matching item to remove.
                        var chap = chaps == null ? null : chaps.FirstOrDefault(p => p.ToSeconds() == ckp.Value);
                        if (chap != null)
                        {
                            chaps.Remove(chap);
                        }
                        worked.Add(ckp);
                    }
                }
                // Failed points are removed only after the loop, because removing from a list
                // while a foreach walks it throws.
                foreach (var ckp in worked)
                {
                    ar.Remove(ckp);
                }
            };

            var btn = this.FindObjectByID(dsTitleButtonID);
            if (btn != null)
            {
                object obj =
                    projectUtilitiesProxy.GetLinkedTitle(btn);
                // A button on a chapter menu has no directly linked title, so the proxy is asked
                // for the title behind its chapter menu.
                if (obj == null) 
                {
                    obj = projectUtilitiesProxy.GetLinkedChapterTitle(ProjectDataObj, btn);
                }
                IDSTitle linkedTitle = obj as IDSTitle;
                if (linkedTitle != null)
                {
                    // The production is fetched before the title's wrapper is released; it is the
                    // object that holds the chapter markers.
                    object production = linkedTitle.GetProduction();
                    Marshal.ReleaseComObject(obj);
                    // Autosave is paused while markers change and restarted below, before the
                    // background chapter menu build finishes.
                    _AppController.PauseAutoSave();
                    bool bMakeChapter = false;
                    if (chapterPoints == null)
                    {
                        // Without a subscriber nothing happens on this path, and no chapter menu
                        // is built.
                        if (ChapterEditingEvent != null)
                            ChapterEditingEvent(production, dsTitleButtonID, action, (int buttonID, Action doneHandler) =>
                            {
                                this.MakeChapterMenu(buttonID, doneHandler);
                            });
                    }
                    else
                    {
                        addChapterAction(chapterPoints, production);
                        bMakeChapter = true;
                        if (bTransitionTitleWithChapter)
                        {
                            if (ChapterEditingEvent != null)
                                ChapterEditingEvent(production, dsTitleButtonID, action, (int buttonID, Action doneHandler) =>
                                {
                                    this.MakeChapterMenu(buttonID, doneHandler);
                                });
                        }
                    }
                    _AppController.StartAutoSave();
                    if (bMakeChapter) 
                    {
                        // The window is disabled with busy text until HandleProxyEvent receives
                        // the menu-done message, runs the stored action and re-enables it.
                        MakeChapterMenuDoneHandler = action;
                        _AppController.EnableAppWnd(false, false, true);
                        _AppController.SetAppWindowBusyText(_AppController.GetStringResource("Make_Chapter_Menu_Label"));
                        this.projectUtilitiesProxy.MakeChapterMenuBtn(ProjectDataObj, ((IDSMenuButton)btn).ID);
                        SetProjectChanged();
                        return null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Starts the background chapter menu build for a button and stores action for the done
        /// message. Only one handler is kept, so a second call before completion replaces the first
        /// one's handler.
        /// </summary>
        public void MakeChapterMenu(int dsButtonID, Action action)
        {
            MakeChapterMenuDoneHandler = action;
            _AppController.EnableAppWnd(false, false, true);
            _AppController.SetAppWindowBusyText(_AppController.GetStringResource("Make_Chapter_Menu_Label"));
            this.projectUtilitiesProxy.MakeChapterMenuBtn(ProjectDataObj, dsButtonID);
            SetProjectChanged();
        }

        public void DeleteChapterMenu(int dsMenuButtonDeleteID)
        {
            var chapterMenuButton = this.FindObjectByID(dsMenuButtonDeleteID);
            if (chapterMenuButton != null)
            {
                // Resolves the title the chapter menu belongs to. The proxy then removes the
                // chapter menus under the button's linked menu for that title, and all markers on
                // the title's production are cleared.
                var chapterTitle = this.projectUtilitiesProxy.GetLinkedChapterTitle(ProjectDataObj, chapterMenuButton) as IDSTitle;
                var chapterMenuBt = chapterMenuButton as IDSMenuButton;
                this.projectUtilitiesProxy.RemoveChapterMenus(ProjectDataObj, projectUtilitiesProxy.GetLinkedMenu(chapterMenuBt), chapterTitle.ID);

                var markers = chapterTitle.GetProduction() as IMarker;
                markers.MarkerClear();
                _AppController.NotifyProjectChanged();
                SetProjectChanged();
                if (chapterTitle != null)
                {
                    Marshal.ReleaseComObject(chapterTitle);
                }
            }
        }

        /// <summary>
        /// Asks the proxy to resolve the production of a menu and, when a list is given, of every
        /// menu reachable through its buttons. The list records visited menus, so a menu reachable
        /// by several buttons, or through a loop of links, is resolved once. With a null list only
        /// the given menu is resolved.
        /// </summary>
        private void ResolveMenuProduction(object menuObj, List<IDSMenu> traversedMenus)
        {
            projectUtilitiesProxy.ResolveMenuProduction(menuObj, false);
            if (traversedMenus == null)
                return;
            var menu = menuObj as IDSMenu;
            traversedMenus.Add(menu);
            if (menu != null)
            {
                var bts = projectUtilitiesProxy.GetAllButtons(menu) as IEnumerable;
                if (bts != null)
                {
                    foreach (var btn in bts)
                    {
                        var realBtn = btn as IDSMenuButton;
                        var subMenu = projectUtilitiesProxy.GetLinkedMenu(realBtn);
                        if (subMenu != null)
                        {
                            var sm = subMenu as IDSMenu;
                            if (!traversedMenus.Contains<object>(subMenu))
                                ResolveMenuProduction(sm, traversedMenus);
                        }
                    }
                }
            }
        }

        public bool RenameRootMenuNodeTitle(string strNewTitle)
        {
            bool bChanged = false;
            var menu = GetRootMenu();
            if (menu != null)
            {
                var tx = projectUtilitiesProxy.GetTextElementOnMenuOrButton(menu) as IDSMenuText;
                if (tx != null)
                {
                    string reviseTitle = strNewTitle;
                    if (!string.IsNullOrEmpty(strNewTitle))
                    {
                        reviseTitle = strNewTitle.Replace(" ", "\u00A0");
                    }
                    if (tx.String != reviseTitle)
                    {
                        bChanged = true;
                    }
                    tx.String = reviseTitle;
                }
            }
            return bChanged;
        }

        /// <summary>
        /// ID 0 does nothing. A button linked to a menu gets the converted name on both the menu's
        /// text element and its own. A button linked to a title gets the name on its own text only,
        /// with spaces kept as typed. The result is true when the stored text changed.
        /// </summary>
        public bool RenameProjectNodeTitle(int oProjectNodeButtonID, string strNewTitle)
        {
            bool bChanged = false;
            if (oProjectNodeButtonID != 0)
            {
                IDSMenuButton oBtn = this.FindObjectByID(oProjectNodeButtonID) as IDSMenuButton;
                var menu = projectUtilitiesProxy.GetLinkedMenu(oBtn) as IDSMenu;
                if (menu != null)
                {
                    var tx = projectUtilitiesProxy.GetTextElementOnMenuOrButton(menu) as IDSMenuText;
                    if (tx != null)
                    {
                        string reviseTitle = strNewTitle;
                        if (!string.IsNullOrEmpty(strNewTitle)) 
                        {
                            reviseTitle = strNewTitle.Replace(" ", "\u00A0");
                        }
                        if (tx.String != reviseTitle)
                        {
                            bChanged = true;
                        }
                        tx.String = reviseTitle;
                        var textBtn = projectUtilitiesProxy.GetTextElementOnMenuOrButton(oBtn) as IDSMenuText;
                        if (textBtn != null)
                        {
                            textBtn.String = reviseTitle;
                        }
                    }
                }
                else
                {
                    var title = projectUtilitiesProxy.GetLinkedTitle(oBtn) as IDSTitle;
                    if (title != null)
                    {
                        var tx = projectUtilitiesProxy.GetTextElementOnMenuOrButton(oBtn) as IDSMenuText;
                        if (tx != null)
                        {
                            if (tx.String != strNewTitle)
                            {
                                bChanged = true;
                            }
                            tx.String = strNewTitle;
                        }
                    }
                }
            }
            return bChanged;
        }

        public bool RenameChapterMenuNodeDisplayName(int oProjectNodeButtonID, string strNewTitle)
        {
            // in DS Project Data, there is not "display name" element, the title in navigation menu is a text element attached to the menu.
            bool bChanged = false;
            // Only the text on the menu the button links to is renamed, not the button's own text.
            IDSMenuButton oBtn = this.FindObjectByID(oProjectNodeButtonID) as IDSMenuButton;
            if (oBtn != null)
            {
                var menu = projectUtilitiesProxy.GetLinkedMenu(oBtn) as IDSMenu;
                if (menu != null)
                {
                    var tx = projectUtilitiesProxy.GetTextElementOnMenuOrButton(menu) as IDSMenuText;
                    if (tx != null)
                    {
                        string reviseTitle = strNewTitle;
                        if (!string.IsNullOrEmpty(strNewTitle))
                        {
                            reviseTitle = strNewTitle.Replace(" ", "\u00A0");
                        }
                        if (tx.String != reviseTitle)
                        {
                            bChanged = true;
                        }
                        tx.String = reviseTitle;
                    }
                }
            }
            return bChanged;
        }

        public bool RenameChapterTitleNodeDisplayName(int oProjectNodeButtonID, string strNewTitle)
        {
            // in DS Project Data, there is not "display name" element, the title in navigation menu is a text element attached to the menu.
            bool bChanged = false;
            // Renames the button's own text element, with spaces converted to no-break spaces.
            IDSMenuButton oBtn = this.FindObjectByID(oProjectNodeButtonID) as IDSMenuButton;
            if (oBtn != null)
            {
                var tx = projectUtilitiesProxy.GetTextElementOnMenuOrButton(oBtn) as IDSMenuText;
                if (tx != null)
                {
                    string reviseTitle = strNewTitle;
                    if (!string.IsNullOrEmpty(strNewTitle))
                    {
                        reviseTitle = strNewTitle.Replace(" ", "\u00A0");
                    }
                    if (tx.String != reviseTitle)
                    {
                        bChanged = true;
                    }
                    tx.String = reviseTitle;
                }
            }
            return bChanged;
        }

        public bool RenameProjectTitleWithChapterDisplayName(int oProjectNodeButtonID, string strNewTitle)
        {
            // in DS Project Data, there is not "display name" element, the title in navigation menu is a text element attached to the menu.
            bool bChanged = false;
            IDSMenuButton btn = this.FindObjectByID(oProjectNodeButtonID) as IDSMenuButton;
            // The button's text is renamed only when the button has a chapter title behind it.
            var chapterTitle = this.projectUtilitiesProxy.GetLinkedChapterTitle(ProjectDataObj, btn) as IDSTitle;
            if (chapterTitle != null)
            {
                var tx = projectUtilitiesProxy.GetTextElementOnMenuOrButton(btn) as IDSMenuText;
                if (tx != null)
                {
                    string reviseTitle = strNewTitle;
                    if (!string.IsNullOrEmpty(strNewTitle))
                    {
                        reviseTitle = strNewTitle.Replace(" ", "\u00A0");
                    }
                    if (tx.String != reviseTitle)
                    {
                        bChanged = true;
                    }
                    tx.String = reviseTitle;
                }
            }
            return bChanged;
        }

        public string GetDisplayNameOnDSObject(object dsObject)
        {
            // Reverses the no-break-space encoding used by the rename methods. Missing text, an
            // empty string or an object without a text element all give an empty string.
            var tx = projectUtilitiesProxy.GetTextElementOnMenuOrButton(dsObject) as IDSMenuText;
            if (tx != null)
            {
                if (!string.IsNullOrEmpty(tx.String))
                {
                    var realTx = tx.String.Replace("\u00A0", " ");
                    return realTx;
                }
            }
            return string.Empty;
        }

        public string GetDisplayNameOnDSObjectByID(int dsObjectID)
        {
            // ID 0 or an unknown ID passes null on to the proxy.
            var p = FindObjectByID(dsObjectID);
            return GetDisplayNameOnDSObject(p);
        }

        public uint GetRootMenuIDInProject()
        {
            // Reads MenuObj directly, ignoring MenuLess, and throws when MenuObj holds no menu.
            var mainMenu = this.MenuObj;
            IDSMenu retDSMenu = mainMenu as IDSMenu;
            return (uint)retDSMenu.ID;
        }

        public object GetRootMenu()
        {
            // Menu-less projects report no root menu even though MenuObj may still hold one. Many
            // callers treat null as "use no parent".
            if (!MenuLess)
                return MenuObj;
            else
                return null;
        }

        public uint GetMenuIDFromMenu(object oMenu)
        {
            // Throws InvalidCastException when the object is not a menu.
            return (uint)((IDSMenu)oMenu).ID;
        }

        public int GetLinkedButtonIDFromMenuID(int parentMenuButtonID, int oMenuID)
        {
            // Parent ID 0 means the root menu; otherwise the menu linked to that button. The first
            // button whose linked menu has oMenuID supplies the answer, and 0 is returned when
            // none matches or no parent menu was found.
            object parentMenu = null;
            if (parentMenuButtonID == 0)
            {
                parentMenu = GetRootMenu();
            }
            else 
            {
                object parentMenuButton = this.FindObjectByID(parentMenuButtonID);
                if (parentMenuButton != null)
                {
                    parentMenu = projectUtilitiesProxy.GetLinkedMenu(parentMenuButton);
                    
                }
            }
            if (parentMenu != null)
            {
                var btns = projectUtilitiesProxy.GetAllButtons(parentMenu) as IEnumerable;
                if (btns != null)
                {
                    foreach (var btnObj in btns)
                    {
                        var menu = projectUtilitiesProxy.GetLinkedMenu(btnObj) as IDSMenu;
                        if (menu != null && menu.ID == oMenuID)
                        {
                            return (btnObj as IDSMenuButton).ID;
                        }
                    }
                }
            }
            return 0;
        }

        public object GetMenuFromMenuButton(int oMenuBtnID)
        {
            if (oMenuBtnID == 0)
            {
                // ID 0 returns the root menu, or null while menu-less. Otherwise the button's
                // linked menu is returned, and anything that is not a menu becomes null.
                return GetRootMenu();
            }
            else
                return projectUtilitiesProxy.GetLinkedMenu(FindObjectByID(oMenuBtnID)) as IDSMenu;
        }

        public IDSTitle[] GetAllTitles()
        {
            IDSProjectData CurrentProjectData = (IDSProjectData)ProjectDataObj;
            // Null, not an empty array, when the project has no titles. It may still return an
            // empty array when every title is private.
            if (CurrentProjectData.TitleCount == 0)
                return null;

            var ret = new List<IDSTitle>();
            for (int ii = 0; ii < CurrentProjectData.TitleCount; ii++)
            {
                // Titles are numbered from 1. Only titles tagged exactly private are hidden, so
                // with three titles where the second is private the array holds two.
                IDSTitle title = (IDSTitle)CurrentProjectData.GetTitle(ii + 1);
                if (title.Tag != (uint)DVDProjectManager.TitleTypes.TitleType_Private)
                    ret.Add(title);
            }
			return ret.ToArray();
        }

        private IDSTitle GetIntroTitle()
        {
            IDSTitle retTitle = null;

            IDSTitle[] titles = this.GetAllTitles();
            if (titles != null)
            {
                // The first visible title whose tag equals the intro type exactly, or null.
                retTitle = titles.FirstOrDefault(p => p.Tag == (uint)DVDProjectManager.TitleTypes.TitleType_Intro);
            }
            return retTitle;
        }

        public object FindObjectByID(int id)
        {
            object ret = null;
            try
            {
                // IDs of 0 or less return null without a query.
                if (id > 0)
                {
                    ret = (ProjectDataObj as IDSProjectData).FindByID(id);
                }
            }
            catch (COMException)
            {

            }
            return ret;
        }

        public void AddIntroVideo(string introMoviePath)
        {
            // Adds an intro video through the proxy, then raises the changed flag and notifies the
            // controller.
            projectUtilitiesProxy.AddIntro(ProjectDataObj, introMoviePath);
            SetProjectChanged();
            (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();
            SetProjectChanged();
        }

        public void RemoveIntroVideo()
        {
            // Removes the intro through the proxy, notifies the controller and raises the changed
            // flag.
            projectUtilitiesProxy.RemoveIntro(ProjectDataObj);
            (System.Windows.Application.Current as IApplicationController).NotifyProjectChanged();
            SetProjectChanged();
        }

        /// <summary>
        /// Gives the proxy the main window handle, stops the preview graph and starts the theme
        /// change. The default theme item is then loaded from the theme file with the current
        /// aspect ratio, and its setter stores the style name in the project. The
        /// evtApplyThemeCompleted case in HandleProxyEvent later reloads MenuObj and resets button
        /// positions.
        /// </summary>
        public void ApplyThemeToProject(object projectData, string themePath)
        {
            if (projectData == null)
                return;
            SetProxyHWND();
            TryToStopGraphManager();
            projectUtilitiesProxy.ApplyThemeToProject(projectData, themePath);
            ProjectDefaultThemeItem = ThemeContainer.LoadThemeItemByThemeFileNameAsync(themePath, this.Is16x9Project, true);
            SetProjectChanged();
        }

        /// <summary>
        /// Positions match the numeric states read from the graph: 0 intermediate, 1 running, 2
        /// stopped, 3 paused.
        /// </summary>
        private enum GRAPH_STATE
        {
            STATE_INTERMEDIATE,
            STATE_RUNNING,
            STATE_STOPPED,
            STATE_PAUSED,
            STATE_COUNT
        }

        private void TryToStopGraphManager()
        {
            // Only a running or paused graph is stopped and has its production detached. An
            // intermediate or stopped graph is left alone.
            if (GraphManager != null)
            {
                uint grapState;
                GraphManager.GetGraphState(out grapState);
                if (grapState == (uint)GRAPH_STATE.STATE_RUNNING
                    || grapState == (uint)GRAPH_STATE.STATE_PAUSED)
                {
                    GraphManager.StopGraph();
                    GraphManager.SetProduction(null, 0, 0);
                }
            }
        }

        public void ApplyStyleToButton(object projectData, string stylePath)
        {
            // Applies the button style to every button in the given project data, not just one
            // menu.
            projectUtilitiesProxy.ApplyStyleToAllButtons(projectData, stylePath);
        }

        public void ApplyThemeToMenu(object projectData, int oMenuButtonID, string themePath)
        {
            // A button ID selects its linked menu; anything else selects the root menu, which is
            // null while menu-less, and then no theme is applied.
            var btn = FindObjectByID(oMenuButtonID);
            IDSMenuButton menuButton = btn as IDSMenuButton;
            object oMenuToTheme = null;
            if (menuButton != null)
            {
                oMenuToTheme = projectUtilitiesProxy.GetLinkedMenu(menuButton);
            }
            else
            {
                oMenuToTheme = GetRootMenu();
            }
            SetProxyHWND();
            TryToStopGraphManager();
            if (oMenuToTheme != null)
            {
                projectUtilitiesProxy.ApplyThemeToMenu(ProjectDataObj, oMenuToTheme, themePath);
                var themeInfo = ThemeContainer.LoadThemeItemByThemeFileNameAsync(themePath, this.Is16x9Project, true);
                // Only when both the new theme and the project default are customised does the
                // default item take the new chapter or main thumbnail, chosen by the menu's tag.
                // ProjectDefaultThemeItem must be set.
                if (themeInfo.IsCustomize && this.ProjectDefaultThemeItem.IsCustomize)
                {
                    if ((uint)(oMenuToTheme as IDSMenu).Tag == (uint)MenuTypes.MenuType_Chapter)
                        this.ProjectDefaultThemeItem.ChapterThumbnail = themeInfo.ChapterThumbnail;
                    else if ((uint)(oMenuToTheme as IDSMenu).Tag == (uint)MenuTypes.MenuType_Main)
                        this.ProjectDefaultThemeItem.MainMenuThumbnail = themeInfo.MainMenuThumbnail;
                }
            }
            SetProjectChanged();
        }

        
        public string GetThemeFromProject()
        {
            // No open project gives an empty string.
            if (ProjectDataObj == null)
                return String.Empty;
            IDSProjectData projData = ProjectDataObj as IDSProjectData;
            string strDefTheme = projData.ThemeSource;
            // A project without a stored theme name falls back to the label of the template menu
            // the root menu was built from.
            if (string.IsNullOrEmpty(strDefTheme))
            {
                IDSMenu rootMenu = Inst.GetRootMenu() as IDSMenu;
                if (rootMenu != null)
                {
                    IDSMenu tempateMenu = Inst.FindObjectByID(rootMenu.TemplateID) as IDSMenu;
                    strDefTheme = tempateMenu.Label;
                }
            }
            return strDefTheme;
        }

        public UEDVDMenuTreeItemData CreateDVDMenuTreeFromProjectNode(UEDVDMenuTreeItemData parentTreeItem, int lnkMenuButtonID)
        {
            // ID 0 roots the subtree at the root menu, which throws while menu-less. Otherwise the
            // button's linked menu is used, and null is returned when the button or its menu is
            // missing.
            int dsMenuRootObjID = 0;
            if (lnkMenuButtonID == 0)
            {
                dsMenuRootObjID = (GetRootMenu() as IDSMenu).ID;
            }
            else
            {
                IDSMenuButton btn = this.FindObjectByID(lnkMenuButtonID) as IDSMenuButton;
                if (btn != null)
                {
                    IDSMenu subMenu = projectUtilitiesProxy.GetLinkedMenu(btn) as IDSMenu;
                    if (subMenu != null)
                    {
                        dsMenuRootObjID = subMenu.ID;
                    }
                }
            }
            if (dsMenuRootObjID > 0)
            {
                var nodeTree = CreateDVDMenuTreeFromProject(parentTreeItem, lnkMenuButtonID, dsMenuRootObjID);
                return nodeTree;
            }
            return null;

        }

        /// <summary>
        /// Builds the whole editor tree synchronously. With menus, the root menu subtree is built;
        /// AVCHD returns it directly, other formats put it under an intro node that shows the intro
        /// video when there is one. A menu-less project gets an intro node whose children are one
        /// node per visible non-intro title, in project order, followed by one empty placeholder
        /// node.
        /// </summary>
        public UEDVDMenuTreeItemData CreateDVDMenuTreeFromProject()
        {
            var reTraverseTree = new List<IDSMenu>();
            var rootMenu = MenuObj as IDSMenu;
            var nodeIntro = new UEDVDMenuTreeItemData(null, string.Empty);
            nodeIntro.DSMenuNodeType = UEDVDMenuTreeNodeType.IntroNode;
            nodeIntro.HasBeenSetData = false;
            if (!Inst.MenuLess) 
            {
                var rootMenuItem = CreateDVDMenuTreeFromProject(null, 0, rootMenu.ID);
                if (rootMenuItem != null)
                {
                    rootMenuItem.DSMenuNodeType = UEDVDMenuTreeNodeType.RootNode;
                    if (ProjectType == MyDVDProjectType.AVCHDProject)
                    {
                        return rootMenuItem;
                    }
                    else
                    {
                        nodeIntro.SubMenus.Add(rootMenuItem);
                        rootMenuItem.ParentNode = nodeIntro;
                        var introTitle = GetIntroTitle();
                        if (introTitle != null)
                        {
                            string introSource = string.IsNullOrEmpty(introTitle.Source) ? introTitle.GetSourceFromProd() : introTitle.Source;
                            nodeIntro.NodeThumbnail = GetImageSourceByPath(introSource);
                            nodeIntro.ContentThumbnail = GetImageSourceByPath(introSource);
                            nodeIntro.HasBeenSetData = true;
                            nodeIntro.NodeTitle = _AppController.GetStringResource("Intro_Video_Label");
                        }
                    }
                }
            }
            else 
            {
                var pd = ProjectDataObj as IDSProjectData;
                var cnt = pd.TitleCount;
                var introTitle = GetIntroTitle();
                if (introTitle != null)
                {
                    string introSource = string.IsNullOrEmpty(introTitle.Source) ? introTitle.GetSourceFromProd() : introTitle.Source;
                    nodeIntro.NodeThumbnail = GetImageSourceByPath(introSource);
                    nodeIntro.ContentThumbnail = GetImageSourceByPath(introSource);
                    nodeIntro.HasBeenSetData = true;
                    nodeIntro.NodeTitle = _AppController.GetStringResource("Intro_Video_Label");
                }
                var titles = GetAllTitles();
                // Title nodes go in at positions 0, 1, 2… and the empty node after them, so two
                // titles give the placeholder index 2.
                int nInsertPos = 0;
                if (titles != null)
                {
					foreach (var dsTitle in titles) 
					{
						if (dsTitle != null && dsTitle.Tag != (uint)DVDProjectManager.TitleTypes.TitleType_Intro)
						{
							IUEDVDTitle t = new UEDVDTitle(dsTitle);
							var titleNode = new UEDVDMenuTreeItemData(nodeIntro, dsTitle.Label);
							nodeIntro.SubMenus.Insert(nInsertPos++, titleNode);
							titleNode.ParentNode = nodeIntro;
							string strSource = string.IsNullOrEmpty(dsTitle.Source) ? dsTitle.GetSourceFromProd() : dsTitle.Source;
							titleNode.ContentThumbnail = Inst.GetImageSourceByPath(strSource);
							titleNode.VideoAspectRatio = Inst.GetVideoAspectRatio(strSource);
							titleNode.NodeThumbnail = Inst.GetImageSourceByPath(strSource);
							titleNode.DSMenuNodeType = UEDVDMenuTreeNodeType.TitleNode;

						}
					}
                }
                var emptyNode = new UEDVDMenuTreeItemData(nodeIntro, "");
                nodeIntro.SubMenus.Insert(nInsertPos++, emptyNode);
            }
            return nodeIntro;
        }

        /// <summary>
        /// Synchronous recursive builder for one menu. The node is appended to parentTreeItem, and
        /// DSMenuNodeData holds the linking button's ID (0 for the root). A chapter menu opened by
        /// a non-Next button is wrapped in a TitleNavigationNode that takes its place in the
        /// parent's list. Command buttons become title or chapter leaves, or recurse at once into
        /// linked menus. Next buttons are built after all other buttons, so navigation pages come
        /// last. Non-chapter menus are padded with placeholders up to the menu's button capacity.
        /// </summary>
        public UEDVDMenuTreeItemData CreateDVDMenuTreeFromProject(UEDVDMenuTreeItemData parentTreeItem, int dsMenuBtnID, int dsMenuID)
        {
            DateTime tmStart = DateTime.Now;
            IDSMenuButton dsLinkedMenuBtn = this.FindObjectByID(dsMenuBtnID) as IDSMenuButton;
            IDSMenu dsMenu = this.FindObjectByID(dsMenuID) as IDSMenu;
            UEDVDMenuTreeItemData newItem = new UEDVDMenuTreeItemData(parentTreeItem, dsMenu.Label);
            if (parentTreeItem != null)
            {
                parentTreeItem.SubMenus.Add(newItem);
            }
            if (dsMenu != null)
            {
                bool isChapterMenu = dsMenu.Tag == (uint)MenuTypes.MenuType_Chapter;
                var app = System.Windows.Application.Current as IApplicationController;
                newItem.DSMenuNodeData = dsLinkedMenuBtn == null ? 0 : dsLinkedMenuBtn.ID;
                newItem.DSMenuNodeType = UEDVDMenuTreeNodeType.MenuNode;
                if (dsMenu != null)
                {

                    UEDVDThemeItem newTheme = GetDSMenuObjectThemeFromMenuBackground(dsMenu);
                    if (isChapterMenu)
                    {
                        // A chapter menu reached through a Next button is a continuation page of
                        // the same chapter list.
                        if (dsLinkedMenuBtn.Tag == (uint)ButtonTypes.ButtonType_Next)
                        {
                            newItem.DSMenuNodeType = UEDVDMenuTreeNodeType.ChapterNavigationNode;
                        }
                        else
                        {
                            newItem.DSMenuNodeType = UEDVDMenuTreeNodeType.ChapterMenuNode;
                            IDSTitle linkedTitle = projectUtilitiesProxy.GetLinkedChapterTitle(this.ProjectDataObj, dsLinkedMenuBtn) as IDSTitle;
                            Debug.Assert(linkedTitle != null, "No title linked to chapter");
                            UEDVDMenuTreeItemData titleNode = new UEDVDMenuTreeItemData(parentTreeItem, this.GetDisplayNameOnDSObject(dsLinkedMenuBtn));
                            titleNode.DSMenuNodeType = UEDVDMenuTreeNodeType.TitleNavigationNode;
                            titleNode.DSMenuNodeData = dsMenuBtnID;
                            if (parentTreeItem != null)
                            {
                                // The title wrapper takes the chapter menu's index, so sibling
                                // order stays the same after the swap.
                                int idx = parentTreeItem.SubMenus.IndexOf(newItem);
                                parentTreeItem.SubMenus.Remove(newItem);
                                parentTreeItem.SubMenus.Insert(idx, titleNode);
                            }

                            newItem.ParentNode = titleNode;
                            titleNode.SubMenus.Add(newItem);
                            // The wrapper's thumbnail is the chapter title's source file, or the
                            // path its production reports.
                            if (!string.IsNullOrEmpty(linkedTitle.Source))
                            {
                                titleNode.NodeThumbnailFilePath = linkedTitle.Source;
                            }
                            else
                            {
                                titleNode.NodeThumbnailFilePath = linkedTitle.GetSourceFromProd();
                            }
                        }

                        // A background that maps to a theme gives the theme's chapter thumbnail.
                        // Otherwise, while a project default theme is set, the node takes the
                        // menu's background file path.
                        if (newTheme != null)
                        {
                            newItem.NodeThumbnail = newTheme.ChapterThumbnail;
                        }
                        else
                        {
                            if (newTheme != this.ProjectDefaultThemeItem)
                            {
                                newItem.NodeThumbnailFilePath = dsMenu.Background;
                            }
                            else
                            {
                                newItem.NodeThumbnail = this.ProjectDefaultThemeItem.ChapterThumbnail;
                            }
                        }
                        newItem.NodeTitle = GetDisplayNameOnDSObject(dsMenu);
                    }
                    else
                    {
                        if (dsLinkedMenuBtn != null && dsLinkedMenuBtn.Tag == (uint)ButtonTypes.ButtonType_Next)
                        {
                            newItem.DSMenuNodeType = UEDVDMenuTreeNodeType.NavigationNode;
                        }
                        newItem.NodeTitle = GetDisplayNameOnDSObject(dsMenu);
                        // Main menus use the theme's main thumbnail, then the background file,
                        // then the project default's main thumbnail.
                        if (newTheme != null)
                        {
                            newItem.NodeThumbnail = newTheme.MainMenuThumbnail;
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(dsMenu.Background))
                            {
                                newItem.NodeThumbnailFilePath = dsMenu.Background;
                            }
                            else
                            {
                                newItem.NodeThumbnail = this.ProjectDefaultThemeItem.MainMenuThumbnail;
                            }
                        }
                    }
                }

                IEnumerable lstButtons = projectUtilitiesProxy.GetAllButtons(dsMenu) as IEnumerable;
                if (lstButtons != null)
                {
                    List<KeyValuePair<int, int>> subMenus = new List<KeyValuePair<int, int>>(4);
                    List<KeyValuePair<int, int>> navMenus = new List<KeyValuePair<int, int>>(1);
                    foreach (object obj in lstButtons)
                    {
                        IDSMenuButton menuButton = obj as IDSMenuButton;
                        if (menuButton.Tag == (int)ButtonTypes.ButtonType_Command)
                        {
                            IDSTitle oLinked = projectUtilitiesProxy.GetLinkedTitle(menuButton) as IDSTitle;
                            if (oLinked != null)
                            {
                                UEDVDMenuTreeItemData itemNode = new UEDVDMenuTreeItemData(newItem, string.Empty);

                                IUEDVDTitle t = new UEDVDTitle(oLinked);
                                string path = !string.IsNullOrEmpty(t.Source) ? t.Source : oLinked.GetSourceFromProd();
                                if (isChapterMenu)
                                {
                                    // On chapter menus the thumbnail is the proxy's per-chapter
                                    // image rather than the title's source file.
                                    path = projectUtilitiesProxy.GetChapterButtonThumbnail(ProjectDataObj, menuButton);
                                }
                                if (!string.IsNullOrEmpty(path))
                                {
                                    itemNode.NodeThumbnailFilePath = path;
                                }
                                itemNode.DSMenuNodeType = isChapterMenu ? UEDVDMenuTreeNodeType.ChapterNode : UEDVDMenuTreeNodeType.TitleNode;
                                itemNode.DSMenuNodeData = menuButton.ID;
                                if (itemNode.DSMenuNodeType == UEDVDMenuTreeNodeType.TitleNode)
                                {
                                    // Title nodes reuse the menu node's thumbnail, set above
                                    // before the buttons are processed.
                                    itemNode.NodeThumbnail = newItem.NodeThumbnail;
                                }
                                itemNode.NodeTitle = GetDisplayNameOnDSObject(menuButton);
                                if (itemNode.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterNode)
                                {
                                    // Chapters are numbered from 1 across continuation pages. If
                                    // this node and its ancestors already hold 5 chapter nodes,
                                    // this one gets order 6.
                                    int curIdx = CalcuLastChapterIndexOfChapterMenuNode(newItem);
                                    itemNode.ChapterOrder = curIdx + 1;
                                }
                                newItem.AddSubItem(itemNode);
                            }
                            else
                            {
                                IDSMenu oLinkedSubMenu = projectUtilitiesProxy.GetLinkedMenu(menuButton) as IDSMenu;
                                if (oLinkedSubMenu != null)
                                {
                                    var subMenu = CreateDVDMenuTreeFromProject(newItem, menuButton.ID, oLinkedSubMenu.ID);
                                }
                            }
                        }
                        else if (menuButton.Tag == (uint)ButtonTypes.ButtonType_Next)
                        {
                            IDSMenu oLinkedSubMenu = projectUtilitiesProxy.GetLinkedMenu(menuButton) as IDSMenu;
                            if (oLinkedSubMenu != null)
                            {
                                navMenus.Add(new KeyValuePair<int, int>(menuButton.ID, oLinkedSubMenu.ID));
                            }
                        }
                    }

                    foreach (var item in subMenus)
                    {
                        var subMenu = CreateDVDMenuTreeFromProject(newItem, item.Key, item.Value);
                    }
                    // Navigation pages are built only after all other buttons, so they follow the
                    // titles and submenus in the child list.
                    foreach (var item in navMenus)
                    {
                        var navMenu = CreateDVDMenuTreeFromProject(newItem, item.Key, item.Value);
                    }
                }
                
                if (!isChapterMenu)
                {
                    // The menu's own ID is passed. GetMaxButtonCountOnMenu uses a found menu as
                    // is, so this gives the capacity of this menu.
                    var nMax = GetMaxButtonCountOnMenu(dsMenu.ID);
                    if (nMax > newItem.SubMenus.Count)
                    {
                        // Pads with empty UnKnownNode entries up to capacity. A menu holding 6
                        // buttons with 4 children gets 2 placeholders.
                        for (int nCnt = nMax - newItem.SubMenus.Count, i = 0; i < nCnt; ++i)
                        {
                            UEDVDMenuTreeItemData mti = new UEDVDMenuTreeItemData(newItem, "");
                            mti.DSMenuNodeData = 0;
                            mti.DSMenuNodeType = UEDVDMenuTreeNodeType.UnKnownNode;
                            newItem.SubMenus.Add(mti);
                        }
                    }
                }
            }
            Debug.WriteLine("Create Node {0} with {1}", newItem.NodeTitle, (DateTime.Now - tmStart).Milliseconds);
            return newItem;
        }

        public async Task<UEDVDMenuTreeItemData> CreateDVDMenuTreeFromProjectAsync()
        {
            // Async counterpart of CreateDVDMenuTreeFromProject(), but null when MenuObj holds no
            // menu, with no menu-less branch. AVCHD returns the root menu node directly.
            IDSMenu rootMenu = MenuObj as IDSMenu;
            if (rootMenu != null)
            {
                var nodeIntro = new UEDVDMenuTreeItemData(null, string.Empty);
                nodeIntro.DSMenuNodeType = UEDVDMenuTreeNodeType.IntroNode;
                nodeIntro.HasBeenSetData = false;
                var rootMenuItem = await CreateDVDMenuTreeFromProjectAsync(null, rootMenu.ID);
                if (rootMenuItem != null)
                {
                    rootMenuItem.DSMenuNodeType = UEDVDMenuTreeNodeType.RootNode;
                    if (ProjectType == MyDVDProjectType.AVCHDProject)
                    {
                        return rootMenuItem;
                    }
                    else
                    {
                        nodeIntro.SubMenus.Add(rootMenuItem);
                        rootMenuItem.ParentNode = nodeIntro;
                        var introTitle = GetIntroTitle();
                        if (introTitle != null)
                        {
                            string introSource = string.IsNullOrEmpty(introTitle.Source) ? introTitle.GetSourceFromProd() : introTitle.Source;
                            nodeIntro.NodeThumbnail = GetImageSourceByPath(introSource);
                            nodeIntro.ContentThumbnail = GetImageSourceByPath(introSource);
                            nodeIntro.HasBeenSetData = true;
                            nodeIntro.NodeTitle = _AppController.GetStringResource("Intro_Video_Label");
                        }
                    }
                }
                return nodeIntro;
            }
            return null;
        }

        /// <summary>
        /// Counts ChapterNode children of this node and of each ancestor reached through
        /// ParentNode, stopping at a TitleNavigationNode. A page with 2 chapter nodes whose parent
        /// page has 3 gives 5.
        /// </summary>
        private int CalcuLastChapterIndexOfChapterMenuNode(UEDVDMenuTreeItemData chapterMenuNode)
        {
            int nCount = 0;
            var curNode = chapterMenuNode;
            while (curNode != null)
            {
                if (curNode.DSMenuNodeType == UEDVDMenuTreeNodeType.TitleNavigationNode)
                {
                    break;
                }
                foreach (UEDVDMenuTreeItemData tItem in curNode.SubMenus)
                {
                    if (tItem.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterNode)
                        nCount++;
                }
                curNode = curNode.ParentNode;
            }
            return nCount;
        }

        /// <summary>
        /// Async recursive builder that runs on a thread-pool thread, with nested menus awaited one
        /// at a time. Unlike the synchronous builder, it never adds the node to parentTreeItem: the
        /// caller attaches it and, for chapter menus, inserts the TitleNavigationNode wrapper.
        /// Thumbnails are assigned after the children are built.
        /// </summary>
        public async Task<UEDVDMenuTreeItemData> CreateDVDMenuTreeFromProjectAsync(UEDVDMenuTreeItemData parentTreeItem, int dsMenuObjectID)
        {
            return await Task.Run(async () =>
            {
                UEDVDMenuTreeItemData newItem = new UEDVDMenuTreeItemData(parentTreeItem, "");
                object dsObject = projectUtilitiesProxy.FindByID(ProjectDataObj, dsMenuObjectID);
                IDSMenu dsMenu = dsObject as IDSMenu;
                if (dsMenu != null)
                {
                    bool isChapterMenu = false;
                    // Menus tagged neither main nor chapter keep the node's default type.
                    if (dsMenu.Tag == (uint)MenuTypes.MenuType_Main)
                    {
                        newItem.DSMenuNodeType = UEDVDMenuTreeNodeType.MenuNode;
                    }
                    else if (dsMenu.Tag == (uint)MenuTypes.MenuType_Chapter)
                    {
                        newItem.DSMenuNodeType = UEDVDMenuTreeNodeType.ChapterMenuNode;
                        isChapterMenu = true;

                    }
                    newItem.SetNodeTitleWithoutUpdateDVDData(GetDisplayNameOnDSObject(dsMenu));
                    List<KeyValuePair<int, int>> subMenus = new List<KeyValuePair<int, int>>(10);
                    List<KeyValuePair<int, int>> navMenus = new List<KeyValuePair<int, int>>(10);
                    IEnumerable lstButtons = projectUtilitiesProxy.GetAllButtons(dsMenu) as IEnumerable;
                    if (lstButtons != null)
                    {
                        foreach (var btn in lstButtons)
                        {
                            IDSMenuButton menuBtn = btn as IDSMenuButton;
                            if (menuBtn != null)
                            {
                                if ((int)menuBtn.Tag == (int)ButtonTypes.ButtonType_Command)// checked that only button scheduled to linked through title should be processed here.
                                {
                                    IDSTitle oLinked = projectUtilitiesProxy.GetLinkedTitle(menuBtn) as IDSTitle;
                                    if (oLinked != null)
                                    {
                                        UEDVDMenuTreeItemData itemNode = new UEDVDMenuTreeItemData(newItem, String.Empty);
                                        itemNode.DSMenuNodeType = isChapterMenu ? UEDVDMenuTreeNodeType.ChapterNode : UEDVDMenuTreeNodeType.TitleNode;
                                        itemNode.SetNodeTitleWithoutUpdateDVDData(GetDisplayNameOnDSObject(menuBtn));
                                        newItem.SubMenus.Add(itemNode);
                                        string path = !string.IsNullOrEmpty(oLinked.Source) ? oLinked.Source : oLinked.GetSourceFromProd();
                                        if (isChapterMenu)
                                        {
                                            path = projectUtilitiesProxy.GetChapterButtonThumbnail(ProjectDataObj, menuBtn);
                                            itemNode.NodeThumbnailFilePath = path;
                                        }
                                        else 
                                        {
                                            itemNode.NodeThumbnailFilePath = path;
                                        }
                                        // The node is already in SubMenus when counted, so the
                                        // first chapter gets order 1 and the next gets 2.
                                        int curIdx = CalcuLastChapterIndexOfChapterMenuNode(newItem);
                                        itemNode.ChapterOrder = curIdx;
                                        itemNode.DSMenuNodeData = menuBtn.ID;
                                    }
                                    else
                                    {
                                        IDSMenu oLinkedSubMenu = projectUtilitiesProxy.GetLinkedMenu(menuBtn) as IDSMenu;
                                        if (oLinkedSubMenu != null)
                                        {
                                            var subMenu = await CreateDVDMenuTreeFromProjectAsync(newItem, oLinkedSubMenu.ID);
                                            // Submenus are attached only when the linking button
                                            // has a valid ID, which also becomes the node's data.
                                            if (menuBtn.ID > 0)
                                            {
                                                subMenu.DSMenuNodeData = menuBtn.ID;
                                                newItem.SubMenus.Add(subMenu);
                                                // As in the synchronous builder, the chapter menu
                                                // moves under a TitleNavigationNode at the same
                                                // index.
                                                if (subMenu.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterMenuNode)
                                                {
                                                    var oB = this.FindObjectByID(menuBtn.ID);
                                                    IDSTitle oTitle = projectUtilitiesProxy.GetLinkedChapterTitle(ProjectDataObj, oB) as IDSTitle;
                                                    Debug.Assert(oTitle != null, "No title linked to chapter");
                                                    UEDVDMenuTreeItemData titleNode = new UEDVDMenuTreeItemData(newItem, this.GetDisplayNameOnDSObject(oB));
                                                    titleNode.DSMenuNodeType = UEDVDMenuTreeNodeType.TitleNavigationNode;
                                                    titleNode.DSMenuNodeData = menuBtn.ID;
                                                    int idx = newItem.SubMenus.IndexOf(subMenu);
                                                    newItem.SubMenus.Remove(subMenu);
                                                    subMenu.ParentNode = titleNode;
                                                    titleNode.SubMenus.Add(subMenu);
                                                    newItem.SubMenus.Insert(idx, titleNode);
                                                    titleNode.NodeThumbnailFilePath = !string.IsNullOrEmpty(oTitle.Source) ? oTitle.Source : oTitle.GetSourceFromProd();

                                                }
                                            }
                                        }
                                    }
                                }
                                else if ((int)menuBtn.Tag == (int)ButtonTypes.ButtonType_Next)
                                {
                                    IDSMenu oLinkedSubMenu = projectUtilitiesProxy.GetLinkedMenu(menuBtn) as IDSMenu;
                                    navMenus.Add(new KeyValuePair<int, int>(menuBtn.ID, oLinkedSubMenu.ID));
                                }
                            }
                        }
                    }
                    foreach (var item in subMenus)
                    {
                        var subMenu = await CreateDVDMenuTreeFromProjectAsync(newItem, item.Value);
                        if (item.Key > 0)
                        {
                            subMenu.DSMenuNodeData = item.Key;
                            newItem.SubMenus.Add(subMenu);
                            //add titlenavigationnode
                            if (subMenu.DSMenuNodeType == UEDVDMenuTreeNodeType.ChapterMenuNode)
                            {
                                var oB = this.FindObjectByID(item.Key);
                                IDSTitle oTitle = projectUtilitiesProxy.GetLinkedChapterTitle(ProjectDataObj, oB) as IDSTitle;
                                Debug.Assert(oTitle != null, "No title linked to chapter");
                                UEDVDMenuTreeItemData titleNode = new UEDVDMenuTreeItemData(newItem, this.GetDisplayNameOnDSObject(oB));
                                titleNode.DSMenuNodeType = UEDVDMenuTreeNodeType.TitleNavigationNode;
                                titleNode.DSMenuNodeData = item.Key;
                                int idx = newItem.SubMenus.IndexOf(subMenu);
                                newItem.SubMenus.Remove(subMenu);
                                subMenu.ParentNode = titleNode;
                                titleNode.SubMenus.Add(subMenu);
                                newItem.SubMenus.Insert(idx, titleNode);
                                titleNode.NodeThumbnailFilePath = oTitle.Source;

                            }
                        }
                    }
                    // Continuation pages take the navigation type that matches the parent menu
                    // kind and are appended after all other children.
                    foreach (var item in navMenus)
                    {
                        var navMenu = await CreateDVDMenuTreeFromProjectAsync(newItem, item.Value);
                        if (isChapterMenu)
                        {
                            navMenu.DSMenuNodeType = UEDVDMenuTreeNodeType.ChapterNavigationNode;
                        }
                        else
                        {
                            navMenu.DSMenuNodeType = UEDVDMenuTreeNodeType.NavigationNode;
                        }
                        if (item.Key > 0)
                        {
                            navMenu.DSMenuNodeData = item.Key;
                            newItem.SubMenus.Add(navMenu);
                        }
                    }

                    // Thumbnails are assigned after the children, so title nodes here do not
                    // inherit the menu's thumbnail.
                    UEDVDThemeItem menuTheme = GetDSMenuObjectThemeFromMenuBackground(dsMenu);
                    if (newItem.DSMenuNodeType == UEDVDMenuTreeNodeType.MenuNode)
                    {
                        if (menuTheme != null) 
                        {
                            newItem.NodeThumbnail = menuTheme.MainMenuThumbnail;
                        }
                        else 
                        {
                            // With no matching theme, the menu's background file is used while a
                            // project default theme exists.
                            if (menuTheme != this.ProjectDefaultThemeItem) 
                            {
                                newItem.NodeThumbnailFilePath = dsMenu.Background;
                            }
                            else 
                            {
                                newItem.NodeThumbnail = this.ProjectDefaultThemeItem.MainMenuThumbnail;
                            }
                        }
                    }
                    else if (isChapterMenu) 
                    {
                        // Chapter menus prefer the background file, then the default chapter
                        // thumbnail, when no theme matches.
                        if (menuTheme == null)
                        {
                            if (!string.IsNullOrEmpty(dsMenu.Background)) 
                            {
                                newItem.NodeThumbnailFilePath = dsMenu.Background;
                            }
                            else 
                            {
                                newItem.NodeThumbnail = this.ProjectDefaultThemeItem.ChapterThumbnail;
                            }
                        }
                        else 
                        {
                            newItem.NodeThumbnail = menuTheme.ChapterThumbnail;
                        }
                    }

                    // Same capacity padding as the synchronous builder, again skipped for chapter
                    // menus.
                    if (!isChapterMenu)
                    {
                        var nMax = GetMaxButtonCountOnMenu(dsMenu.ID);
                        if (nMax > newItem.SubMenus.Count)
                        {
                            for (int nCnt = nMax - newItem.SubMenus.Count, i = 0; i < nCnt; ++i)
                            {
                                UEDVDMenuTreeItemData mti = new UEDVDMenuTreeItemData(newItem, "");
                                mti.DSMenuNodeData = 0;
                                mti.DSMenuNodeType = UEDVDMenuTreeNodeType.UnKnownNode;
                                newItem.SubMenus.Add(mti);
                            }
                        }
                    }

                }
                return newItem;
            });
        }

        public string GetChapterItemThumbnailFilePathFromChapterID(int chapterID)
        {
            // Empty string when the ID does not resolve to a button.
            IDSMenuButton chapterItemButton = projectUtilitiesProxy.FindByID(ProjectDataObj, chapterID) as IDSMenuButton;
            if (chapterItemButton != null)
            {
                return projectUtilitiesProxy.GetChapterButtonThumbnail(ProjectDataObj, chapterItemButton);
            }
            return string.Empty;
        }

        public UEDVDMenuTreeItemData CreateDVDMenuTreeItemDataFromDSData(UEDVDMenuTreeItemData parentTreeItem, 
            int dsMenuButtonID, int dsTitleID = 0, bool bAppendToParentNode = true)
        {
            // Builds a title node for a button. With dsTitleID 0 the title comes from the button's
            // link; otherwise it comes directly from that ID. The node is appended to the parent
            // when requested, so parentTreeItem must not be null. An unresolved button gives an
            // empty node.
            IUEDVDTitle title = null;
            IDSMenuButton dsMenuBtn = this.FindObjectByID(dsMenuButtonID) as IDSMenuButton;
            if (dsMenuBtn != null)
            {
                if (dsTitleID == 0)
                {
                    IDSTitle dsTitle = projectUtilitiesProxy.GetLinkedTitle(dsMenuBtn) as IDSTitle;
                    title = new UEDVDTitle(dsTitle);
                }
                else
                {
                    object dsTitleObj = this.FindObjectByID(dsTitleID);
                    title = new UEDVDTitle(dsTitleObj);
                }
                UEDVDMenuTreeItemData newItem = new UEDVDMenuTreeItemData(parentTreeItem, title.Label);
                newItem.ContentThumbnail = Inst.GetImageSourceByPath(title.Source);
                newItem.VideoAspectRatio = Inst.GetVideoAspectRatio(title.Source);
                newItem.NodeThumbnail = parentTreeItem.NodeThumbnail;
                newItem.DSMenuNodeType = UEDVDMenuTreeNodeType.TitleNode;
                newItem.DSMenuNodeData = dsMenuButtonID;
                if (bAppendToParentNode && newItem != null)
                {
                    parentTreeItem.AddSubItem(newItem);
                }
                return newItem;
            }
            return new UEDVDMenuTreeItemData();
        }

        public UEDVDMenuTreeItemData CreateDVDMenuTreeItemDataFromDSMenuData(UEDVDMenuTreeItemData parentTreeItem,
            int dsMenuButtonID, int dsMenuID, bool bAppendToParentNode = true)
        {
            // Builds a menu node for a button and menu pair. An unlabelled menu gets the localised
            // default submenu label. The thumbnail comes from the project default theme. Both IDs
            // must resolve, or an empty node is returned.
            IDSMenuButton dsMenuBtn = this.FindObjectByID(dsMenuButtonID) as IDSMenuButton;
            IDSMenu dsMenu = this.FindObjectByID(dsMenuID) as IDSMenu;
            if (dsMenuBtn != null && dsMenu != null)
            {
                UEDVDMenuTreeItemData newItem = new UEDVDMenuTreeItemData(parentTreeItem, dsMenu.Label);
                if (string.IsNullOrEmpty(dsMenu.Label))
                {
                    var app = System.Windows.Application.Current as IApplicationController;
                    if (app != null)
                    {
                        newItem.NodeTitle = app.GetStringResource("Default_SubMenu_Label");
                    }
                }
                newItem.DSMenuNodeData = dsMenuButtonID;
                newItem.DSMenuNodeType = UEDVDMenuTreeNodeType.MenuNode;
                SetDVDMenuTreeItemDataThumbnailForMenu(newItem);
                if (bAppendToParentNode && newItem != null)
                {
                    parentTreeItem.AddSubItem(newItem);
                }
                return newItem;
            }
            return new UEDVDMenuTreeItemData();
        }

        /// <summary>
        /// Searching child menu and show it's items in DVD menu editor.
        /// </summary>
        /// <param name="dsChapterButtonId"></param>
        public UEDVDMenuTreeItemData CreateChapterMenuNode(int dsChapterButtonId)
        {
            // Built with no parent tree item, so the returned subtree is not inserted in any
            // existing list. An unresolved button or menu gives an empty node rather than null.
            IDSMenuButton chapterMenuBtn = this.FindObjectByID(dsChapterButtonId) as IDSMenuButton;
            if (chapterMenuBtn != null)
            {
                IDSMenu chapterDSMenu = projectUtilitiesProxy.GetLinkedMenu(chapterMenuBtn) as IDSMenu;
                if (chapterDSMenu != null && chapterMenuBtn != null)
                {
                    return CreateDVDMenuTreeFromProject(null, dsChapterButtonId, chapterDSMenu.ID);
                }
            }
            return new UEDVDMenuTreeItemData();
        }

        public async Task<UEDVDMenuTreeItemData> CreateChapterMenuNodeAsync(int dsChapterButtonID)
        {
            // Null when the button or its menu is missing. The default chapter thumbnail overrides
            // whatever the builder chose.
            IDSMenuButton chapterMenuBtn = this.FindObjectByID(dsChapterButtonID) as IDSMenuButton;

            if (chapterMenuBtn != null)
            {
                object chapterMenu = projectUtilitiesProxy.GetLinkedMenu(chapterMenuBtn);
                if (chapterMenu != null && chapterMenuBtn != null)
                {
                    var retItem = await CreateDVDMenuTreeFromProjectAsync(null, (chapterMenu as IDSMenu).ID);
                    retItem.NodeThumbnail = this.ProjectDefaultThemeItem.ChapterThumbnail;
                    return retItem;
                }
            }
            return null;
        }

        /// <summary>
        /// To set corresponding thumbnail for treeNode.
        /// Current thumbnail setting only has 2 options: MainMenu thumb / ChapterMenu thumb.
        /// </summary>
        /// <param name="treeNode"></param>
        private void SetDVDMenuTreeItemDataThumbnailForMenu(UEDVDMenuTreeItemData treeNode)
        {
            if (treeNode != null)
            {
                IDSMenuButton menuButton = null;
                object oMenuFromMenuButton = null;
                // DSMenuNodeData 0 means the root menu. Otherwise it is the ID of the button
                // linking to the menu.
                if (treeNode.DSMenuNodeData == 0)
                    oMenuFromMenuButton = GetRootMenu();
                else
                {
                    menuButton = this.FindObjectByID(treeNode.DSMenuNodeData) as IDSMenuButton;
                    oMenuFromMenuButton = projectUtilitiesProxy.GetLinkedMenu(menuButton);
                }

                if (oMenuFromMenuButton != null)
                {
                    if (ProjectDefaultThemeItem != null) 
                    {
                        if (treeNode.DSMenuNodeType == UEDVDMenuTreeNodeType.MenuNode || treeNode.DSMenuNodeType == UEDVDMenuTreeNodeType.RootNode
                            || treeNode.DSMenuNodeType == UEDVDMenuTreeNodeType.NavigationNode)
                        {
                            treeNode.NodeThumbnail = ProjectDefaultThemeItem.MainMenuThumbnail;
                        }
                        else if ((treeNode.DSMenuNodeType & UEDVDMenuTreeNodeType.ChapterMenuNode) == UEDVDMenuTreeNodeType.ChapterMenuNode)
                        {
                            treeNode.NodeThumbnail = ProjectDefaultThemeItem.ChapterThumbnail;
                        }
                    }
                }
            }
        }

        public int GetMaxButtonCountOnMenu(int oMenuButtonID)
        {
            // ID 0 uses the root menu. A button ID uses its linked menu, and a menu ID is used as
            // is.
            if (oMenuButtonID == 0)
                return projectUtilitiesProxy.GetMaxButtonsCount(GetRootMenu());
            else
            {
                object oMenu = FindObjectByID(oMenuButtonID);
                if (oMenu is IDSMenuButton)
                {
                    oMenu = projectUtilitiesProxy.GetLinkedMenu(oMenu);
                }
                Debug.Assert(oMenu is IDSMenu);
                return projectUtilitiesProxy.GetMaxButtonsCount(oMenu);
            }
        }

        public int GetTitleAndSubmenuCountOnMenu(int oMenuButtonID)
        {
            int cnt = 0;
            object oMenu = null;
            object curBtn = FindObjectByID(oMenuButtonID);
            // An unresolved ID falls back to MenuObj, ignoring MenuLess. Only command and
            // chapter-index buttons among the proxy's command buttons are counted.
            if (curBtn == null)
            {
                oMenu = MenuObj;
            }
            else
            {
                oMenu = projectUtilitiesProxy.GetLinkedMenu(curBtn);
            }

            if (oMenu != null)
            {
                object cmdBtnsObj = projectUtilitiesProxy.GetCommandButtons(oMenu);

                IEnumerable btns = cmdBtnsObj as IEnumerable;
                if (btns != null)
                {
                    foreach (var btnObj in btns)
                    {
                        IDSMenuButton btn = btnObj as IDSMenuButton;
                        if (btn != null)
                        {
                            if ((uint)btn.Tag == (uint)ButtonTypes.ButtonType_Command
                                || (uint)btn.Tag == (uint)ButtonTypes.ButtonType_ChapterIndex)
                            {
                                cnt++;
                            }
                        }
                    }
                }
            }
            return cnt;
        }

        public int GetNavigationButtonCountOnMenu(object oMenuButton)
        {
            int cnt = 0;
            object oMenu = null;
            // A null argument uses MenuObj directly. Every item the proxy returns as a navigation
            // button is counted.
            if (oMenuButton == null)
            {
                oMenu = MenuObj;
            }
            else
            {
                oMenu = projectUtilitiesProxy.GetLinkedMenu(oMenuButton);
            }
            IEnumerable btns = projectUtilitiesProxy.GetNavButtons(oMenu) as IEnumerable;
            if (btns != null)
            {
                foreach (var btnObj in btns)
                {
                    cnt++;
                }
            }
            return cnt;
        }

        public void SetPlayMotion(bool enable)
        {
            // Turns motion on or off for all menus, without touching the changed flag.
            projectUtilitiesProxy.MakeAllMotion(ProjectDataObj, enable);
        }

        public void SetMenuBackgroundAudio(uint menuId, string mediaFile)
        {
            // Stores the audio for the menu with that ID and raises the changed flag.
            projectUtilitiesProxy.SetMenuBackgroundAudio(ProjectDataObj, (int)menuId, mediaFile, 0, 0);
            SetProjectChanged();
        }

        public string GetMenuBackgroundAudio(uint menuId)
        {
            return projectUtilitiesProxy.GetMenuBackgroundAudio(ProjectDataObj, (int)menuId);
        }

        public void SetMenuBackground(uint menuId, string mediaFile)
        {
            // Stores the background for the menu with that ID and raises the changed flag.
            projectUtilitiesProxy.SetMenuBackground(ProjectDataObj, (int)menuId, mediaFile, 0, 0);
            SetProjectChanged();
        }

        public void SetAudioLevel(double volume)
        {
            // Applies the volume to the project without raising the changed flag.
            projectUtilitiesProxy.SetAudioLevel(ProjectDataObj, volume);
        }

        public void SetProxyHWND()
        {
            // Gives the proxy the main window's Win32 handle, taken through WindowInteropHelper.
            WindowInteropHelper mainWindow = new WindowInteropHelper(_AppController.GetAppWnd());
            projectUtilitiesProxy.SetMainWindowHWND(mainWindow.Handle.ToInt32());
        }

        #region project project events

        /// <summary>
        /// Receives the proxy's completion messages and carries out the second half of the
        /// asynchronous operations started above. Messages not listed below are ignored.
        /// </summary>
        public void HandleProxyEvent(uint msg, IntPtr wParam, IntPtr lParam)
        {
            switch (msg)
            {
                case (uint)MyDVDUtilityEvents.evtApplyThemeCompleted:
                    // A theme change rebuilds the menus, so the root menu is fetched again and
                    // every menu's buttons go back to their predefined slots.
                    MenuObj = projectUtilitiesProxy.GetRootMenu(ProjectDataObj);
                    ResetAllButtonPosition(ProjectDataObj as IDSProjectData, false);
                    if (ApplyThemeCompleted != null)
                    {
                        ApplyThemeCompleted(wParam, lParam);
                    }
                    break;
                case (uint)MyDVDUtilityEvents.evtApplyThemeOnMenuCompleted:
                    if (ApplyThemeOnSingleMenuCompleted != null)
                    {
                        ApplyThemeOnSingleMenuCompleted(wParam, lParam);
                    }
                    break;
                case (uint)MyDVDUtilityEvents.evtNewProjectFromDataObjIUnknown:
                    {
                        object obj = null;
                        // The runtime wrapper keeps its own reference, so the reference carried by
                        // the message is released right after the wrapper is obtained.
                        obj = Marshal.GetObjectForIUnknown(lParam);
                        IDSProjectData projData = obj as IDSProjectData;
                        int nULong = Marshal.Release(lParam);
                        var mainMenu = projectUtilitiesProxy.GetRootMenu(obj);
                        IDSMenu retDSMenu = mainMenu as IDSMenu;

                        projectUtilitiesProxy.SetDisplayName(mainMenu, _AppController.GetStringResource("Default_RootMenu_Label"));
                        projectUtilitiesProxy.MakeAllMotion(obj, true);
                        // The new project and its root menu become current only after the root
                        // menu has been named and set to motion.
                        ProjectDataObj = obj;
                        MenuObj = mainMenu;
                        // The theme item is loaded with 16:9 passed as true, whatever the
                        // project's ratio.
                        ProjectDefaultThemeItem = ThemeContainer.LoadThemeItemByThemeFileNameAsync(GetThemeFromProject(), true, true);
                        if (NewProjectCompletedEvent != null) NewProjectCompletedEvent(lParam, wParam);
                        string projName = (ProjectDataObj as IDSProjectData).DisplayName;
                        IsProjectChanged = false;
                    }
                    break;
                case (uint)MyDVDUtilityEvents.evtNewProjectCompletedFromFileIUnknown:
                    {
                        object obj = null;
                        obj = Marshal.GetObjectForIUnknown(lParam);
                        IDSProjectData projData = obj as IDSProjectData;
                        int nULong = Marshal.Release(lParam);
                        var mainMenu = projectUtilitiesProxy.GetRootMenu(obj);
                        IDSMenu retDSMenu = mainMenu as IDSMenu;
                        // The opened project is installed before it is checked, so ProjectDataObj
                        // holds it even when it proves invalid.
                        ProjectDataObj = obj;
                        MenuObj = mainMenu;
                        // Set once the project's type is known, so the event raised on an error
                        // lets the handler check the type of this project, not the previous one.
                        bool raiseOnError = false;
                        try
                        {
                            // A project without a root menu counts as invalid.
                            // OpenProjectCompletedEvent is still raised, and IsProjectChanged is
                            // left as it was.
                            if (MenuObj == null)
                                throw new UEExceptionOfInvalidProject();
                            var type = (ProjectDataObj as IDSProjectData).DiscFormat;
                            // Maps the disc format to a project type: both Blu-ray formats become
                            // BlurayProject, and unknown formats become DVDProject.
                            switch (type)
                            {
                                case DiscFormat.eAVCHD:
                                    ProjectType = MyDVDProjectType.AVCHDProject;
                                    break;
                                case DiscFormat.eBDMV:
                                case DiscFormat.eBDAV:
                                    ProjectType = MyDVDProjectType.BlurayProject;
                                    break;
                                case DiscFormat.eUHDBR:
                                    ProjectType = MyDVDProjectType.UltraHDBlurayProject;
                                    break;
                                default:
                                    ProjectType = MyDVDProjectType.DVDProject;
                                    break;
                            }
                            // From here on the project type is set, so a failure while loading the
                            // theme still raises the completion event. Failures before this point
                            // only log.
                            raiseOnError = true;
                            ProjectDefaultThemeItem = ThemeContainer.LoadThemeItemByThemeFileNameAsync(GetThemeFromProject(), true, true);
                            bool t1 = ((ProjectDataObj as IDSProjectData).Options &
                                    DVDProjectManager.IS_MAGIC_PROJECT_TYPE) == DVDProjectManager.IS_MAGIC_PROJECT_TYPE;
                            raiseOnError = false;
                            if (OpenProjectCompletedEvent != null) OpenProjectCompletedEvent(wParam, lParam);
                            IsProjectChanged = false;
                        }
                        catch (UEExceptionOfInvalidProject)
                        {
                            if (OpenProjectCompletedEvent != null) OpenProjectCompletedEvent(wParam, lParam);
                        }
                        catch (Exception ex) 
                        {
                            Debug.WriteLine("Opening project failed: " + ex.Message);
                            if (raiseOnError && OpenProjectCompletedEvent != null) OpenProjectCompletedEvent(wParam, lParam);
                        }
                    }
                    break;
                case (uint)MyDVDUtilityEvents.evtSyncTreeReloadNowPlz:
                    // Runs only when PreResolveChapterMenus left a handler. The handler runs once
                    // and is cleared, so ReloadTreeNodeDone turns true, and then the window is
                    // re-enabled.
                    if (PreResolveChapterMenuHandler != null)
                    {
                        _AppController.SetAppWindowBusyText(_AppController.GetStringResource("Generate_Menu_Tree_Nodes_Label"));
                        PreResolveChapterMenuHandler();
                        PreResolveChapterMenuHandler = null;
                        _AppController.EnableAppWnd(true, true, false);
                    }
                    break;
                case (uint)MyDVDUtilityEvents.evtSaveProjectCompleted:
                    // Completion of SaveProject: the changed flag is cleared before listeners are
                    // told.
                    IsProjectChanged = false;
                    if (SaveProjectCompletedEvent != null) SaveProjectCompletedEvent(IntPtr.Zero, IntPtr.Zero);
                    break;
                case (uint)MyDVDUtilityEvents.evtMakeAChapterMenuDone:
                    // Completion of a chapter menu build. Only chapter menus are reset to their
                    // predefined slots. The stored handler runs and is cleared, the controller is
                    // notified and the window disabled by MakeChapterMenu is re-enabled.
                    if (MakeChapterMenuDoneHandler != null)
                    {
                        this.ResetAllButtonPosition(this.ProjectDataObj as IDSProjectData, true);
                        Action act = MakeChapterMenuDoneHandler;
                        act();
                        MakeChapterMenuDoneHandler = null;
                        _AppController.NotifyProjectChanged();
                        _AppController.EnableAppWnd(true, true, false);
                    }
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Returns 0 when the file does not exist, and otherwise the ratio the proxy reports.
        /// </summary>
        public double GetVideoAspectRatio(string path)
        {
            // path is the video path.
            if (File.Exists(path))
            {
                return projectUtilitiesProxy.GetVideoAspectRatio(path);
            }
            return 0;
        }

        /// <summary>
        /// Null for a missing file. On Windows 8 or later, a path containing "mpg", "Mpg", "mpeg"
        /// or "Mpeg" anywhere, even in a folder name, uses a thumbnail image produced by the proxy.
        /// An all-caps "MPG" path and every other file use the shell thumbnail.
        /// </summary>
        public ImageSource GetImageSourceByPath(string path)
        {
            if (File.Exists(path))
            {
                var isMPEG = UtilityFunction.IsWin8OrLater() &&
                    (path.Contains("mpg") || path.Contains("Mpg") ||
                    path.Contains("mpeg") || path.Contains("Mpeg"));
                if (isMPEG)
                {
                    string thumbPath = projectUtilitiesProxy.GetThumbnail(1.0, path);

                    // The whole thumbnail file is read into memory and closed, so the image
                    // decodes from a memory stream rather than from an open file.
                    System.IO.BinaryReader reader = new BinaryReader(File.Open(thumbPath, FileMode.Open));
                    FileInfo fileInfo = new FileInfo(thumbPath);
                    byte[] bin = reader.ReadBytes((Int32)fileInfo.Length);
                    reader.Close();
                    BitmapImage imgSource = new BitmapImage();
                    imgSource.BeginInit();
                    imgSource.StreamSource = new System.IO.MemoryStream(bin);
                    imgSource.EndInit();
                    return imgSource;
                }
                else
                {
                    ShellFile mediaFile = ShellFile.FromFilePath(path);
                    if (mediaFile != null)
                        return mediaFile.Thumbnail.LargeBitmapSource;
                    else
                        return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This function notify MyDVDMenu to swith to the specified chapter menu.
        /// </summary>
        public void SwitchChapter(int chapterOrder)
        {
            // Raises SwitchChapterEvent with the given order; with no subscribers nothing happens.
            if (SwitchChapterEvent != null)
                SwitchChapterEvent(chapterOrder);
        }

        public IUEDVDTitle GetMenuTitleFromNode(UEDVDMenuTreeItemData node)
        {
            IUEDVDTitle title = null;
            // Only title nodes are accepted. The title is built from the node's stored ID, and any
            // other node type throws ArgumentException.
            if (node.DSMenuNodeType == UEDVDMenuTreeNodeType.TitleNode)
            {
                title = new UEDVDTitle(node.DSMenuNodeData);
            }
            else
            {
                throw new ArgumentException("Want a UEDVDMenuTreeNodeType.TitleNode node ");
            }
            return title;

        }

        public int GetChapterMenuLinkedTitleID(int dsChapterMenuButtonID)
        {
            // Returns 0 when no chapter title is linked. The wrapper is released after its ID is
            // read.
            int id = 0;
            var dsChapterMenuButton = this.FindObjectByID(dsChapterMenuButtonID);
            var title = projectUtilitiesProxy.GetLinkedChapterTitle(ProjectDataObj, dsChapterMenuButton);
            if (title != null) 
            {
                id = (title as IDSTitle).ID;
                Marshal.ReleaseComObject(title);
            }
            return id;
        }

        /// <summary>
        /// Guesses a menu's theme from its background file name. Known main and chapter suffixes
        /// are stripped, and "_chapter" goes before "_chap", so "Beach_chapter" gives "Beach"
        /// rather than "Beachter". The stripped name only has to be non-empty. The unstripped name
        /// is then looked up in the project default theme's backgrounds, and otherwise a theme with
        /// that background is searched for. Null when there is no background or the name is only
        /// suffixes.
        /// </summary>
        private UEDVDThemeItem GetDSMenuObjectThemeFromMenuBackground(object oMenuObject)
        {
            UEDVDThemeItem themeItem = null;
            IDSMenu menu = oMenuObject as IDSMenu;
            if (menu != null && !string.IsNullOrEmpty(menu.Background))
            {
                string fm = menu.Background;
                string backgroundName = Path.GetFileNameWithoutExtension(menu.Background);
                string commonThemeName = backgroundName.Replace("_chapter", "")
                    .Replace("_main", "");
                commonThemeName = commonThemeName.Replace(" main", "")
                    .Replace(" chapter", "");
                commonThemeName = commonThemeName.Replace("_chap", "");
                if (!string.IsNullOrEmpty(commonThemeName))
                {
                    var bgNameList = ThemeContainer.GetBackgroundsInTheme(ProjectDefaultThemeItem.ThemeStyleName);
                    if (bgNameList.IndexOf(backgroundName) < 0)
                    {
                        themeItem = ThemeContainer.FindThemeByThemeBackgroundName(backgroundName, true);
                    }
                    else
                    {
                        themeItem = ProjectDefaultThemeItem;
                    }
                }
            }
            return themeItem;
        }

        /// <summary>
        /// Collects chapter menu IDs depth-first: this menu's ID if it is a chapter menu, then
        /// those under menus linked by command or Next buttons. A null argument starts at the root
        /// menu.
        /// </summary>
        private IList<int> GetAllChapterMenusFromNodeForResolve(object oMenuObject)
        {
            IList<int> chapterMenuIDs = new List<int>();
            if (oMenuObject == null)
            {
                oMenuObject = GetRootMenu();
            }
            if (oMenuObject != null)
            {
                IDSMenu menu = oMenuObject as IDSMenu;
                if (menu != null)
                {
                    if (menu.Tag == (uint)MenuTypes.MenuType_Chapter)
                    {
                        chapterMenuIDs.Add(menu.ID);
                    }
                    IEnumerable btns = projectUtilitiesProxy.GetAllButtons(menu) as IEnumerable;
                    if (btns != null)
                    {
                        foreach (var btnObj in btns)
                        {
                            IDSMenuButton btn = btnObj as IDSMenuButton;
                            if (btn != null)
                            {
                                if (btn.Tag == (uint)ButtonTypes.ButtonType_Command || btn.Tag == (uint)ButtonTypes.ButtonType_Next)
                                {
                                    IDSMenu linkedMenu = projectUtilitiesProxy.GetLinkedMenu(btn) as IDSMenu;
                                    if (linkedMenu != null)
                                    {
                                        IList<int> subMenuIDs = GetAllChapterMenusFromNodeForResolve(linkedMenu);
                                        if (subMenuIDs.Count > 0)
                                        {
                                            foreach (int id in subMenuIDs)
                                            {
                                                chapterMenuIDs.Add(id);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return chapterMenuIDs;
        }

        public void PreResolveChapterMenus(object oMenuObject, Action afterResolveHandler)
        {
            // With chapter menus to resolve, the proxy resolves them in the background and the
            // handler waits for the tree-reload message in HandleProxyEvent. Otherwise the handler
            // runs at once.
            IList<int> chapterMenuIDs = GetAllChapterMenusFromNodeForResolve(oMenuObject);
            if (chapterMenuIDs.Count > 0)
            {
                _AppController.SetAppWindowBusyText("Resolve Chapter Menu...");
                projectUtilitiesProxy.ResolveMenusProduction(ProjectDataObj, chapterMenuIDs.ToArray(), false);
                PreResolveChapterMenuHandler = afterResolveHandler;
            }
            else
            {
                afterResolveHandler();
            }
        }

        public bool ReloadTreeNodeDone()
        {
            // False while a chapter menu resolve started by PreResolveChapterMenus has not yet
            // reported back.
            return PreResolveChapterMenuHandler == null;
        }

        private bool IsButtonPositionDefined(object menu)
        {
            IDSMenu dsMenu = menu as IDSMenu;
            // A menu has predefined slots when its button position string is non-empty.
            string positions = dsMenu.GetButtonPosition();
            if (string.IsNullOrEmpty(positions))
                return false;
            else
                return true;
        }

        private void ResetAllButtonPosition(IDSProjectData projData, bool checkChapterMenuOnly)
        {
            // Menus are numbered from 1. In chapter-only mode a menu is reset only if its
            // background path contains "_chap.dmsm".
            for (int ii = 0; ii < projData.MenuCount; ii++)
            {
                CDSMenu menu = projData.GetMenu(ii + 1);
                if (checkChapterMenuOnly)
                {
                    if (((IDSMenu)menu).Background.Contains("_chap.dmsm"))
                        ResetAllButtonPosition((IDSMenu)menu);
                }
                else
                    ResetAllButtonPosition((IDSMenu)menu);
            }
        }

        /// <summary>
        /// Puts command buttons back into the predefined slots, in the order the proxy lists them:
        /// the first command button takes slot 0, the next slot 1, and so on. Other button types
        /// are skipped and do not use up a slot.
        /// </summary>
        private void ResetAllButtonPosition(IDSMenu dsMenu)
        {
            string positions = dsMenu.GetButtonPosition();
            if (string.IsNullOrEmpty(positions))
                return;
            FloatPoint[] points = ParseButtonPosition(positions);
            IEnumerable btns = projectUtilitiesProxy.GetAllButtons(dsMenu) as IEnumerable;
            if (btns != null)
            {
                int index = 0;
                foreach (var btnObj in btns)
                {
                    IDSMenuButton btn = btnObj as IDSMenuButton;
                    if (btn.Tag == (uint)ButtonTypes.ButtonType_Command)
                    {
                        btn.SetPosition(points[index].x, points[index].y);
                        index++;
                    }
                }
            }
        }

        /// <summary>
        /// Parses "x,y;" entries. The trailing separator leaves an empty last entry, hence Length -
        /// 1: "10,20;30,40;" splits into three entries and gives two points, (10,20) and (30,40).
        /// Empty entries are skipped, and a coordinate that does not parse stays 0.
        /// </summary>
        private FloatPoint[] ParseButtonPosition(string predefinedPostions)
        {
            char[] separator = new char[] { ';' };
            string[] entries = predefinedPostions.Split(separator);
            FloatPoint[] points = new FloatPoint[entries.Length - 1];
            separator[0] = ',';
            for (int ii = 0; ii < entries.Length; ii++)
            {
                if (string.IsNullOrEmpty(entries[ii]))
                    continue;
                float posX;
                float.TryParse(entries[ii].Split(separator)[0], out posX);
                float posY;
                float.TryParse(entries[ii].Split(separator)[1], out posY);
                FloatPoint point = new FloatPoint();
                point.x = posX;
                point.y = posY;
                points[ii] = point;
            }
            return points;
        }

        /// <summary>
        /// Walks the predefined slots in order and gives the button the first slot no other command
        /// button occupies. A slot counts as taken only when the coordinates are equal, since
        /// double.Epsilon allows no difference. If the button already sits in a slot before a free
        /// one is found, it stays there, and if every slot is taken it is not moved. With slots A,
        /// B and C where another button holds A, the button goes to B.
        /// </summary>
        private void SetPositionOfButton(object button, object menu)
        {
            IDSProjectData projData = ProjectDataObj as IDSProjectData;
            IDSMenu dsMenu = menu as IDSMenu;
            IDSMenuButton dsButton = button as IDSMenuButton;
            string positions = dsMenu.GetButtonPosition();
            if (string.IsNullOrEmpty(positions))
                return;
            FloatPoint[] points = ParseButtonPosition(positions);
            IEnumerable btns = projectUtilitiesProxy.GetAllButtons(menu) as IEnumerable;
            float posX = 0, posY = 0;
            if (btns != null)
            {
                foreach (FloatPoint point in points)
                {
                    bool isFree = true;
                    foreach (var btnObj in btns)
                    {
                        IDSMenuButton btn = btnObj as IDSMenuButton;
                        if (btn.Tag == (uint)ButtonTypes.ButtonType_Command)
                        {
                            btn.GetPosition(ref posX, ref posY);
                            if (Math.Abs(point.x - posX) < double.Epsilon && Math.Abs(point.y - posY) < double.Epsilon)
                            {
                                if (btn.ID == dsButton.ID)
                                    return;
                                isFree = false;
                                break;
                            }
                        }
                    }
                    if (isFree)
                    {
                        dsButton.SetPosition(point.x, point.y);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the first TitleNode's file as a title on the root menu with automatic submenus off.
        /// For each of its chapters, a marker is added at the chapter's seconds, a thumbnail is
        /// saved through the preview graph, and the new marker's ID is passed with the chapter
        /// label to RenameChapterMenuNodeDisplayName.
        /// </summary>
        public void TransferTitleWithChapterPoints(IList<TitleNode> titles)
        {
            Func<string, IDSTitle> addTitleFunc = (title) =>
            {
                // Raises the changed notification and the title event. Index 0 of the returned ID
                // array is the new title.
                Array titleInfo = AddTitleToProject(title, 0, true, false, true) as Array;
                if (titleInfo == null)
                    return null;
                return FindObjectByID((int)titleInfo.GetValue(0)) as IDSTitle;
            };
            ChapterDetectionDlgClass chapterDetectHelper = new ChapterDetectionDlgClass();
            IMarker spMarkers = null;
            Action<string, double, IMarker> addOneChapterAct = (chapterName, position, marker) =>
            {
                int markerID = spMarkers.MarkerAdd(position, eMarkerType.mrkCHAPTER_POINT, tagENM_MARKER_STATE.enStateNormal);
                chapterDetectHelper.SaveChapterThumbnail(GraphManager, position);
                RenameChapterMenuNodeDisplayName(markerID, chapterName);
            };
            Action<IList<TitleNode>> addTitlesAct = (titleList) =>
            {
                TitleNode titleNode = titleList.FirstOrDefault();
                IDSTitle dsTitle = addTitleFunc(Path.Combine(titleNode.titleFilePath, titleNode.titleFileName));
                if (dsTitle != null)
                {
                    // The production is kept in spMarkers, which the chapter action reads, before
                    // the title wrapper is released.
                    spMarkers = (IMarker)dsTitle.GetProduction();
                    Marshal.ReleaseComObject(dsTitle);
                    foreach (ChapterItem chapter in titleNode.Chapters)
                    {
                        addOneChapterAct(chapter.DisplayLabel, (double)chapter.ToSeconds(), spMarkers);
                    }
                }
            };
            TryToStopGraphManager();
            addTitlesAct(titles);
        }

        /// <summary>
        /// Raised with "add" or "delete" when titles are added or removed. Batch adds fill Titles
        /// instead of TitleObject.
        /// </summary>
        public event EventHandler<TitleChangedEventArgs> UEDVDTitleChangedEvent;
        /// <summary>
        /// Carries the proxy message's parameters through to listeners unchanged.
        /// </summary>
        public delegate void ProxyEventHandler(IntPtr wParam, IntPtr lParam);
        public event ProxyEventHandler ApplyThemeCompleted;
        public event ProxyEventHandler ApplyThemeOnSingleMenuCompleted;
        public event ProxyEventHandler NewProjectCompletedEvent;
        public event ProxyEventHandler OpenProjectCompletedEvent;
        public event ProxyEventHandler SaveProjectCompletedEvent;

        /// <summary>
        /// Project will be closed.
        /// </summary>
        public event EventHandler ProjectWillBeClosedEvent;

        /// <summary>
        /// Menu Tag values. Callers compare a menu's tag for equality with a single member.
        /// </summary>
        public enum MenuTypes
        {
            MenuType_Main = 0x01,
            MenuType_Chapter = 0x02,
            MenuType_TemplateMain = 0x04,
            MenuType_TemplateChap = 0x08,
            MenuType_Transition = 0x10
        };

        /// <summary>
        /// Title Tag values. GetAllTitles hides TitleType_Private titles, and GetIntroTitle looks
        /// for TitleType_Intro.
        /// </summary>
        public enum TitleTypes
        {
            TitleType_Intro = 0x02,
            TitleType_Private = 0x08
        }

        /// <summary>
        /// Button Tag values. ButtonType_Nav is the union of the four navigation bits: 1 | 2 | 4 |
        /// 8 = 15.
        /// </summary>
        public enum ButtonTypes
        {
            ButtonType_Next = 0x01,
            ButtonType_Prev = 0x02,
            ButtonType_Home = 0x04,
            ButtonType_Up = 0x08,
            ButtonType_Nav = 0x0F,
            ButtonType_ChapterIndex = 0x10,
            ButtonType_Command = 0x20
        }

        /// <summary>
        /// Top four bits of Options, set by the save methods in the MagicDVD view and tested by
        /// IsMagicProject.
        /// </summary>
        public static uint IS_MAGIC_PROJECT_TYPE = 0xF0000000;

        public delegate void ChapterEditingFinishedEventHandler(int dsTitleButtonID, Action doneHandler);
        /// <summary>
        /// Subscribers get the production, the button ID, the done handler and a callback. Calling
        /// the callback when editing ends makes MakeChapterMenu build the chapter menu.
        /// </summary>
        public delegate void ChapterEditingEventHandler(object production, int dsTitleButtonID, Action doneHandler, ChapterEditingFinishedEventHandler onFinishEditing);
        public event ChapterEditingEventHandler ChapterEditingEvent;
        /// <summary>
        /// Handler waiting for the chapter resolve to finish. It is set by PreResolveChapterMenus
        /// and run once, then cleared, by the tree-reload message.
        /// </summary>
        private Action PreResolveChapterMenuHandler;
        /// <summary>
        /// Handler waiting for a chapter menu build. It is set by MakeChapterMenu or
        /// AddOrEditChapterMenu and run once, then cleared, by the menu-done message.
        /// </summary>
        private Action MakeChapterMenuDoneHandler;

        public delegate void SwitchChapterEventHandler(int chapterOrder);
        /// <summary>
        /// Raised by SwitchChapter with the chapter order to show.
        /// </summary>
        public event SwitchChapterEventHandler SwitchChapterEvent;
    }
}
