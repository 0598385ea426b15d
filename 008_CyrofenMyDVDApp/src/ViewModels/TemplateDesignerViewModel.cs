/*
 * Drives a WPF designer for DVD menu templates. It owns a project data manager and a template file
 * manager, and turns UI actions (commands, property setters, file dialogs) into edits on the
 * project data, most of them inside BeginUndo/EndUndo pairs, then raises notifications such as
 * "ProjectData", "RefreshCanvas" and "PauseBackgroundPlayer" that the view reacts to. The
 * selection is kept as a list of element or group IDs, and ResetSelectTab and RefreshBasicProperty
 * derive the visible property tab and the group, crop and alignment flags from it. Templates reach
 * the data manager through a temporary project file that LoadTemplateProject loads; UnloadTemplate
 * runs before each load and stores the current menu mode for the next load to restore. Geometry is
 * converted between the canvas size and a 1920x1080 reference space, and volume sliders work in dB
 * that are converted to a linear value before reaching the data manager.
 */
namespace Cyrofen.MyDVDApp.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Text;
    using System.IO.Compression;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Cyrofen.MyDVDApp.Commands;
    using Cyrofen.MyDVDApp.Utility;
    using Cyrofen.MyDVDApp.Utility.General;
    using DSProjectData;
    using Microsoft.Win32;
    using MyDVDProjectDataMgr;
    using System.IO;
    using ICommand = System.Windows.Input.ICommand;
    using Point = System.Windows.Point;
    using Size = System.Windows.Size;
    using Color = System.Windows.Media.Color;
    using Brush = System.Windows.Media.Brush;
    using FontStyle = System.Drawing.FontStyle;

    /// <summary>
    /// Template Designer main view model
    /// </summary>
    public class TemplateDesignerViewModel : DVDMakerViewModelBase
    {
        #region constant value
        /// <summary>
        /// Reference coordinate space: Convert and ConvertBack scale between the real canvas size
        /// and these values, and the position range properties start at 0..STANDARD_WIDTH and
        /// 0..STANDARD_HEIGHT.
        /// </summary>
        private const double STANDARD_WIDTH = 1920;
        private const double STANDARD_HEIGHT = 1080;
        /// <summary>
        /// Side length of the square row/column enable grid, so valid combo indices are 0..4, each
        /// index being a count minus one.
        /// </summary>
        private const int MAX_TAG = 5;
        /// <summary>
        /// Assigned to StyleComboBoxTag while IsShowPopup is true and replaced by an empty string
        /// when it turns false.
        /// </summary>
        private const string HIGHLIGHT_TAG = "Highlight";
        #endregion

        #region value
        /// <summary>
        /// Holds the current template file path (empty until saved or opened) and the temporary
        /// project that LoadTemplateProject reads.
        /// </summary>
        private TemplateFileManager m_templateFileManager = new TemplateFileManager();
        private CDVDProjectDataMgr m_dataMgr = new CDVDProjectDataMgr();
        /// <summary>
        /// Starts at None, which hides the property panel and gives ScrollViewMargin a zero margin.
        /// </summary>
        private TabType _selectTab = TabType.None;
        /// <summary>
        /// Written by UnloadTemplate and read back by the next LoadTemplateProject, so the menu
        /// mode survives switching templates.
        /// </summary>
        private MenuMode _tempSaveCurMode;
        private double _zoomValue = 1.0;
        /// <summary>
        /// Format strings handed to SetRootMenuTitleText after every load and every ApplyTemplate;
        /// the "{0}" placeholder is kept, and they are public so the view can set localized text
        /// before a template is loaded.
        /// </summary>
        public string VideoTitleFormat = "Video {0} Title";
        public string ChapterTitleFormat = "Chapter {0} Title";
        private DelegateCommand _undoCommand;
        private DelegateCommand _redoCommand;
        private DelegateCommand _deleteCommand;
        private DelegateCommand _moveUpCommand;
        private DelegateCommand _moveDownCommand;
        private DelegateCommand _moveLeftCommand;
        private DelegateCommand _moveRightCommand;
        /// <summary>
        /// Format used by ShowImportFileTypeInvalidMessage with the file name as "{0}"; until
        /// ImportFiletypeInvalidMessage is set, the message is just the file name.
        /// </summary>
        private string _importFiletypeInvalidMessage = "{0}";
        private bool _isBackgroundVideoType;
        /// <summary>
        /// Starts true; RefreshBackgroundProperty and RefreshProperty overwrite it with the data
        /// manager's answer.
        /// </summary>
        private bool _IsMenuBackgroundModified = true;
        private bool _isBackgroundLoopPlay = true;
        private bool _backgroundMute;
        private bool _isBackgroundCropChecked = false;
        private bool _isBackgroundFit = true;
        private bool _IsUseBackgroundAudio;
        private bool _isBkgFadeEnabled;
        /// <summary>
        /// Held in dB, not as the linear value the data manager stores.
        /// </summary>
        private double _backgroundVolume;

        /// <summary>
        /// This processor will be assigned by UI layer to show a video trim dialog.
        /// </summary>
        public TrimProcesserHandler VideoTrimProcesser;

        /// <summary>
        /// This procedsser will be assigned by UI layer to show an audio trim dialog
        /// </summary>
        public TrimProcesserHandler AudioTrimProcesser;
        #endregion

        /// <summary>
        /// Called by SaveTemplate to fill both bitmaps by reference; its bool result is not read,
        /// and bitmaps it leaves null are passed on as null.
        /// </summary>
        public delegate bool ThumbnailProcesserDelegate(ref RenderTargetBitmap mainMenuThumbnail, ref RenderTargetBitmap chapterMenuThumbnail);

        /// <summary>
        /// Returns the user's trim and apply choices for a media file; a result with CancleImport
        /// set makes the replace operation stop before any undo step is opened.
        /// </summary>
        public delegate TrimParameter TrimProcesserHandler(string filePath);

        /// <summary>
        /// Only forwards the controller to the base; lists, presets and the first template are set
        /// up later by OnLoaded.
        /// </summary>
        public TemplateDesignerViewModel(Interfaces.IApplicationController appcontroller)
            : base(appcontroller)
        {
        }

        #region property

        /// <summary>
        /// object for project data.
        /// </summary>
        public CDVDProjectDataMgr ProjectDataMgr
        {
            get
            {
                return this.m_dataMgr;
            }
        }

        /// <summary>
        /// Reads Normal_CH when there is no data manager. The setter resets background crop and
        /// text editing before switching, and does nothing when the mode is unchanged.
        /// </summary>
        public MenuMode CurrentMenuMode
        {
            get
            {
                if (this.m_dataMgr == null)
                    return MenuMode.Normal_CH;
                return this.m_dataMgr.CurrentMenuMode;
            }
            set
            {
                if (this.m_dataMgr == null)
                    return;
                if (this.m_dataMgr.CurrentMenuMode != value)
                {
                    // Runs while the old mode is still set, so the crop-mode call made by the
                    // IsBackgroundCropChecked setter goes out before the menu changes.
                    IsBackgroundCropChecked = false;
                    this.m_dataMgr.CurrentMenuMode = value;
                    IsEnterTextEdit = false;
                    this.OnPropertyChanged("CurrentMenuMode");
                }
            }
        }

        /// <summary>
        /// Every change also notifies ScrollViewMargin, whose value depends on whether a tab is
        /// open.
        /// </summary>
        public TabType SelectTab
        {
            get
            {
                return this._selectTab;
            }
            set
            {
                if (this._selectTab != value)
                {

                    this._selectTab = value;
                    this.OnPropertyChanged("SelectTab");
                    this.OnPropertyChanged("ScrollViewMargin");
                }
            }
        }

        /// <summary>
        /// Fixed width of the property panel, used as the right margin of the scroll view.
        /// </summary>
        public double TabWidth
        {
            get
            {
                return 118;
            }
        }

        /// <summary>
        /// No tab gives Thickness(0); any open tab, such as Text, gives Thickness(0, 0, 118, 0),
        /// keeping content clear of the panel.
        /// </summary>
        public Thickness ScrollViewMargin
        {
            get
            {
                if (this._selectTab == TabType.None)
                    return new Thickness(0);
                return new Thickness(0, 0, this.TabWidth, 0);
            }
        }

        /// <summary>
        /// Exact comparison is enough here because zoom is only reset to whole values in this class
        /// (1 on Init and UnloadTemplate).
        /// </summary>
        public double ZoomValue
        {
            get
            {
                return this._zoomValue;
            }
            set
            {
                if (this._zoomValue != value)
                {
                    this._zoomValue = value;
                    this.OnPropertyChanged("ZoomValue");
                }
            }
        }
        #endregion

        #region public method

        /// <summary>
        /// Needs the main window and its AppWindowViewModel; if either is missing it returns before
        /// touching zoom, recent files, selection or tab.
        /// </summary>
        public void Init()
        {
            Window mainWnd = this._AppController.GetAppWnd();
            if (mainWnd == null)
                return;

            AppWindowViewModel viewModel = mainWnd.DataContext as AppWindowViewModel;
            if (viewModel == null)
                return;

            this.ZoomValue = 1;
            // Item_Click is passed so that menu items built from the stored recent list reopen
            // templates the same way as newly added ones.
            viewModel.LoadRecent(this.Item_Click);
            // Clears the selection without a canvas refresh but with ResetSelectTab, which already
            // sets the tab to None.
            this.ClearSelectIDs(false, true);
            this.SelectTab = TabType.None;
        }

        /// <summary>
        /// Forwards to the main window's view model, with the same early returns as Init when the
        /// window or its data context is missing.
        /// </summary>
        public void SaveRecent()
        {
            Window mainWnd = this._AppController.GetAppWnd();
            if (mainWnd == null)
                return;

            AppWindowViewModel viewModel = mainWnd.DataContext as AppWindowViewModel;
            if (viewModel == null)
                return;

            viewModel.SaveRecent();
        }

        /// <summary>
        /// Builds a recent-files menu item showing only the file name while the full path sits in
        /// Tag, which Item_Click reads back.
        /// </summary>
        public void AddToOpenRecentList(string path)
        {
            Window mainWnd = this._AppController.GetAppWnd();
            if (mainWnd == null)
                return;

            AppWindowViewModel viewModel = mainWnd.DataContext as AppWindowViewModel;
            if (viewModel == null)
                return;

            MenuItem newItem = new MenuItem();
            newItem.Header = System.IO.Path.GetFileName(path);
            newItem.Tag = path;
            newItem.Click += new RoutedEventHandler(this.Item_Click);
            viewModel.AddRecent(newItem);
        }

        /// <summary>
        /// Offers to save unsaved changes first; a Cancel answer, including a failed save, aborts
        /// the reopen.
        /// </summary>
        private void Item_Click(object sender, RoutedEventArgs e)
        {
            // A direct cast, so the sender must be a MenuItem; the null check only covers a null
            // sender.
            MenuItem menuItem = (MenuItem)sender;
            if (menuItem == null)
                return;

            if (this.AskForSave() == MessageBoxResult.Cancel)
                return;

            // Passes addRecent as false so OpenTemplate does not add the entry, and the next line
            // adds it exactly once.
            this.OpenTemplate((string)menuItem.Tag, false);
            this.AddToOpenRecentList((string)menuItem.Tag);
        }

        /// <summary>
        /// A delegate processed by UI layer to generate thumbnails while save template
        /// </summary>
        public ThumbnailProcesserDelegate ThumbnailProcesser;

        /// <summary>
        /// Order matters: InitBasic and InitContent start asynchronous loads and return at once,
        /// InitText reads its preset file synchronously, and NewTemplate then creates and loads a
        /// blank template whose result is returned.
        /// </summary>
        public bool OnLoaded()
        {
            this.InitBasic();
            this.InitText();
            this.InitContent();
            return this.NewTemplate();
        }

        public bool OnUnloaded()
        {
            // UnloadTemplate always returns true, so OnUnloaded does too.
            bool bRet = this.UnloadTemplate();
            this.SelectTab = TabType.None;
            return bRet;
        }

        /// <summary>
        /// Loads the temporary project at the given path into the data manager, applies the title
        /// formats to the main and chapter menus (null meaning the current project), and restores
        /// the menu mode stored by UnloadTemplate.
        /// </summary>
        private bool LoadTemplateProject(string strTemplatePath)
        {
            if (string.IsNullOrEmpty(strTemplatePath))
                return false;

            // The wait cursor is cleared again just before returning true.
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            this.m_dataMgr.LoadTemplate(strTemplatePath);
            this.m_dataMgr.SetRootMenuTitleText(this.m_dataMgr.GetMainMenu(null), VideoTitleFormat);
            this.m_dataMgr.SetRootMenuTitleText(this.m_dataMgr.GetChapterMenu(null), ChapterTitleFormat);

            // Restores the stored mode through the property setter, which only acts when the value
            // differs and then resets crop and text edit state.
            this.CurrentMenuMode = this._tempSaveCurMode;
            // Puts the stored mode back to Nav_CH so a later load has a defined default;
            // UnloadTemplate overwrites it before any normal load.
            this._tempSaveCurMode = MenuMode.Nav_CH;

            this.OnPropertyChanged("ProjectData");
            System.Windows.Input.Mouse.OverrideCursor = null;
            return true;
        }

        /// <summary>
        /// Clears the data manager, stores the mode to restore, then forces Normal_CH and zoom 1
        /// for the empty state.
        /// </summary>
        private bool UnloadTemplate()
        {
            this.m_dataMgr.Uninit();
            // Normal_CH is stored as Nav_CH, so a reload never restores Normal_CH; any other mode,
            // for example Nav_CH, is stored unchanged. The mode is read after Uninit.
            this._tempSaveCurMode = this.CurrentMenuMode == MenuMode.Normal_CH ? MenuMode.Nav_CH : this.CurrentMenuMode;
            this.CurrentMenuMode = MenuMode.Normal_CH;
            this.ZoomValue = 1;
            return true;
        }

        public void SwitchWorkView2AdvancedDVDMaker()
        {
            this._AppController.SwitchView(Interfaces.ViewMode.AdvancedDVDMaker);
        }

        public void ImportThemeFile()
        {
            // Hands over the path of the current template file, which is empty for a template that
            // has never been saved.
            this._AppController.ImportThemeFile(this.m_templateFileManager.StrTemplateFilePath);
        }

        /// <summary>
        /// Every edit in this class sits between BeginUndo and EndUndo; EndUndo(false) drops the
        /// step instead of recording it.
        /// </summary>
        public bool BeginUndo(string strUndoDesc)
        {
            return this.m_dataMgr.BeginUndo(strUndoDesc);
        }

        public bool EndUndo(bool bCommit)
        {
            bool bRet = this.m_dataMgr.EndUndo(bCommit);
            // Raised whether or not the step was committed, so the canvas redraws after every edit
            // pair.
            this.OnPropertyChanged("ProjectData");
            return bRet;
        }

        /// <summary>
        /// After undo or redo, selected IDs may point at elements that no longer exist; they are
        /// gathered first and removed afterwards, since removing inside the foreach would change
        /// the list being walked.
        /// </summary>
        private void RefreshSelectIDs()
        {
            List<int> removeIDs = new List<int>();
            foreach (int id in this._selectIDs)
            {
                IDSMenuElement element = m_dataMgr.GetElementByID(id);
                if (element == null)
                    removeIDs.Add(id);
            }
            // RemoveSelectID also runs ResetSelectTab, so the panel follows the pruned selection.
            RemoveSelectID(removeIDs);
        }

        /// <summary>
        /// Order: restore data, drop stale selection entries, then redraw. Always returns true,
        /// whatever the data manager did.
        /// </summary>
        public bool Undo()
        {
            this.m_dataMgr.Undo();
            RefreshSelectIDs();
            this.OnPropertyChanged("ProjectData");
            return true;
        }

        public bool Redo()
        {
            this.m_dataMgr.Redo();
            RefreshSelectIDs();
            this.OnPropertyChanged("ProjectData");
            return true;
        }

        /// <summary>
        /// No change notification comes from the data manager; RefreshProperty raises IsUndoEnable
        /// and IsRedoEnable explicitly.
        /// </summary>
        public bool IsUndoEnable
        {
            get
            {
                return this.m_dataMgr.IsUndoEnable;
            }
        }

        public bool IsRedoEnable
        {
            get
            {
                return this.m_dataMgr.IsRedoEnable;
            }
        }

        #region templates

        /// <summary>
        /// A Cancel from AskForSave returns true, so callers see it as handled rather than as a
        /// failure; the current template then stays loaded.
        /// </summary>
        public bool NewTemplate()
        {
            if (this.AskForSave() == System.Windows.MessageBoxResult.Cancel)
                return true;

            bool bRet = this.m_templateFileManager.NewTemplate();
            if (!bRet)
                return false;

            // Unloading comes only after the file manager has prepared the new template, and
            // LoadTemplateProject reads the temporary project it produced.
            this.UnloadTemplate();
            return this.LoadTemplateProject(this.m_templateFileManager.GetTempProjectFilePath());
        }

        /// <summary>
        /// Prompts to save first, then shows a single-file dialog for *.menu files that starts in
        /// the Documents folder. A dismissed dialog or an empty name returns false, and a chosen
        /// file is opened and added to the recent list.
        /// </summary>
        public bool OpenTemplate()
        {
            if (this.AskForSave() == System.Windows.MessageBoxResult.Cancel)
                return true;

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.Filter = this._AppController.GetStringResource("Project_File_Filter_Desp") + "(*.menu)|*.menu";
            openFileDialog.Title = this._AppController.GetStringResource("Project_Open");
            openFileDialog.CheckFileExists = true;
            openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            if (openFileDialog.ShowDialog(_AppController.GetAppWnd()) == true)
            {
                if (openFileDialog.FileName != "")
                {
                    return this.OpenTemplate(openFileDialog.FileName);
                }
            }
            return false;

        }

        /// <summary>
        /// Does not ask to save; both callers do that themselves. When the file manager reports
        /// failure, UnloadTemplate is not reached and false is returned.
        /// </summary>
        public bool OpenTemplate(string path, bool addRecent = true)
        {
            bool bRet = this.m_templateFileManager.OpenTemplate(path);
            if (!bRet)
                return false;

            this.UnloadTemplate();
            // The recent list gets the path before loading, so it is listed even if
            // LoadTemplateProject then fails.
            if (addRecent)
                this.AddToOpenRecentList(path);
            return this.LoadTemplateProject(this.m_templateFileManager.GetTempProjectFilePath());
        }

        /// <summary>
        /// Writes the current project to the given path. An empty path or a missing data manager
        /// returns false before any UI state changes.
        /// </summary>
        private bool SaveTemplate(string strTargetTemplateFilePath, bool bRestart = true, bool addRecent = true)
        {
            if (string.IsNullOrEmpty(strTargetTemplateFilePath) || this.m_dataMgr == null)
                return false;

            // Background crop mode is switched off before thumbnails are taken and the data is
            // written.
            this.IsBackgroundCropChecked = false;
            Mouse.OverrideCursor = Cursors.Wait;
            RenderTargetBitmap mainMenuThumbnail = null;
            RenderTargetBitmap chapterMenuThumbnail = null;
            // Without a view-supplied delegate, both thumbnails stay null and are passed to the
            // file manager as such.
            if (ThumbnailProcesser != null)
            {
                ThumbnailProcesser(ref mainMenuThumbnail, ref chapterMenuThumbnail);
            }

            OnPropertyChanged("PauseBackgroundPlayer");
            // The path is passed by reference, so the recent-list entry below uses whatever final
            // path the file manager sets.
            bool bRet = m_templateFileManager.SaveTemplate(m_dataMgr.ProjectData, mainMenuThumbnail, chapterMenuThumbnail, ref strTargetTemplateFilePath);
            // A non-short-circuit &; both operands are plain bools, so the result is the same as
            // && here.
            if (addRecent & bRet)
                this.AddToOpenRecentList(strTargetTemplateFilePath);
            // bRestart only decides whether the view is told to reload the project data after
            // saving.
            if (bRestart)
            {
                this.OnPropertyChanged("ProjectData");
            }

            Mouse.OverrideCursor = null;
            // The modification count is cleared only when the save succeeded.
            if (bRet)
                m_dataMgr.ModifyCount = 0;
            return bRet;
        }

        /// <summary>
        /// A template with no file path yet goes through Save As; otherwise it is written over its
        /// current file.
        /// </summary>
        public bool SaveTemplate(bool bRestart = true)
        {
            if (string.IsNullOrEmpty(this.m_templateFileManager.StrTemplateFilePath))
                return this.SaveAsTemplate(bRestart);
            return this.SaveTemplate(this.m_templateFileManager.StrTemplateFilePath, bRestart);
        }

        /// <summary>
        /// SaveAs existing template 
        /// </summary>
        public bool SaveAsTemplate(bool bRestart = true)
        {
            // Suggests "New Template" in the Documents folder with the .menu extension filled in
            // by default.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = this._AppController.GetStringResource("Project_File_Filter_Desp") + "(*.menu)|*.menu";
            saveFileDialog.DefaultExt = "menu";
            saveFileDialog.FileName = "New Template";
            saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // Cancelling the dialog returns false, and nothing is saved.
            if (saveFileDialog.ShowDialog(_AppController.GetAppWnd()) == false)
                return false;

            // Only checks that the chosen file name contains "menu" somewhere: "Intro.menu"
            // passes, while "Intro.png" returns false without saving.
            if (!saveFileDialog.SafeFileName.Contains("menu"))
                return false;

            return this.SaveTemplate(saveFileDialog.FileName, bRestart);
        }

        /// <summary>
        /// Prompts only when the data manager counts unsaved modifications; otherwise returns No at
        /// once so callers go ahead.
        /// </summary>
        public MessageBoxResult AskForSave()
        {
            MessageBoxResult res = MessageBoxResult.No;
            if (this.m_dataMgr.ModifyCount != 0)
            {
                res = MessageBox.Show(GetStringResourceFromApplicationController("Template_Designer_AskForSave"), "", MessageBoxButton.YesNoCancel);
                if (res == MessageBoxResult.Yes)
                {
                    // A failed save, or a Save As dialog closed without a file, becomes Cancel so
                    // the caller stops instead of discarding the changes.
                    if (!this.SaveTemplate(true))
                        return MessageBoxResult.Cancel;
                }
            }
            return res;
        }
        #endregion

        public void SetCanvasSize(float width, float height)
        {
            // This size is what Convert, ConvertBack and the center-to-page alignment read back
            // through getCanvasSize.
            this.m_dataMgr.setCanvasSize(width, height);
        }

        /// <summary>
        /// Re-reads the model into the panels: basic and content properties always, and text,
        /// background or music properties only for the open tab.
        /// </summary>
        public void RefreshProperty()
        {
            this.RefreshBasicProperty();
            switch (this._selectTab)
            {
                case TabType.Text:
                    this.RefreshTextProperty();
                    break;
                case TabType.Background:
                    this.RefreshBackgroundProperty();
                    break;
                case TabType.Music:
                    this.RefreshBackgroundMusicProperty();
                    break;
            }
            this.RefreshContentProperty();
            // The view's fit flag is the inverse of the model's fill flag.
            this.IsBackgroundFit = !this.m_dataMgr.IsMenuBackgroundFill();
            // Read again whatever the tab, because RefreshBackgroundProperty only runs when the
            // Background tab is open.
            this.IsMenuBackgroundModified = this.m_dataMgr.IsMenuBackgroundModified();
            this.OnPropertyChanged("IsUndoEnable");
            this.OnPropertyChanged("IsRedoEnable");
        }

        /// <summary>
        /// Picks the panel and enables from the selection. One item: rotation, ungroup for groups,
        /// Text tab for text or titled buttons, Media tab and crop for photo overlays, otherwise
        /// Element. Several items: Text tab only when all of them resolve to text, grouping
        /// allowed, crop off. None: everything off.
        /// </summary>
        public void ResetSelectTab()
        {
            if (_selectIDs.Count == 1)
            {
                ElementType type = m_dataMgr.GetElementTypeByID(_selectIDs[0]);
                IDSMenuElement element = m_dataMgr.GetElementByID(_selectIDs[0]);

                Point center; Size size; double rotate;
                // Only the rotation is used; center and size are discarded.
                GetElementRectByID(_selectIDs[0], out center, out size, out rotate);

                this.BasicRotation = rotate;

                this.IsSelectOne = true;
                this.IsSelectMulti = false;

                if (type == ElementType.Group)
                {
                    this.CanGroup = false;
                    this.CanUngroup = true;
                }
                else
                {
                    this.CanGroup = false;
                    this.CanUngroup = false;
                }

                if (type == ElementType.Text)
                {
                    this.SelectTab = TabType.Text;
                }
                else if (type == ElementType.Overlay)
                {
                    IDSMenuOverlay overlay = element as IDSMenuOverlay;
                    // Only photo overlays can be cropped, and they get the Media tab while other
                    // overlays get Element.
                    CropEnable = (overlay.OverlayType == OverlayTypes.Photo);
                    this.SelectTab = CropEnable ? TabType.Media : TabType.Element;
                }
                else if (type == ElementType.Button)
                {
                    IDSMenuButton button = element as IDSMenuButton;
                    IDSMenuText text = m_dataMgr.GetButtonTitleText(button);
                    this.SelectTab = (null != text) ? TabType.Text : TabType.Element;
                }
                else
                {
                    this.SelectTab = TabType.Element;
                }
            }
            else if (_selectIDs.Count > 1)
            {
                // SelectTexts counts titled buttons as text, so a selection of two texts and one
                // overlay gives 2 against 3 and falls back to the Element tab.
                if (_selectIDs.Count == this.SelectTexts.Count)
                    this.SelectTab = TabType.Text;
                else
                    this.SelectTab = TabType.Element;

                this.IsSelectOne = false;
                this.IsSelectMulti = true;

                this.CanGroup = true;
                this.CanUngroup = false;

                CropEnable = false;
                CropChecked = false;
            }
            else
            {
                this.SelectTab = TabType.None;

                this.IsSelectOne = false;
                this.IsSelectMulti = false;

                CanGroup = false;
                CanUngroup = false;

                CropEnable = false;
                CropChecked = false;
            }
        }

        public ImageSource ExtrackBackgroundThumbnail(int nThumbnailWidth, int nThumbnailHeight)
        {
            // Passed straight to the data manager with the requested pixel size.
            return this.m_dataMgr.ExtrackBackgroundThumbnail(nThumbnailWidth, nThumbnailHeight);
        }

        /// <summary>
        /// Created on first read and cached. The action checks IsUndoEnable itself, so running it
        /// with nothing to undo does nothing.
        /// </summary>
        public ICommand UndoCommand
        {
            get
            {
                if (_undoCommand == null)
                {
                    _undoCommand = new DelegateCommand(() =>
                    {
                        if (this.IsUndoEnable)
                            this.Undo();
                    });
                }
                return _undoCommand;
            }
        }

        /// <summary>
        /// Same lazy creation as UndoCommand, guarded by IsRedoEnable.
        /// </summary>
        public ICommand RedoCommand
        {
            get
            {
                if (_redoCommand == null)
                {
                    _redoCommand = new DelegateCommand(() =>
                    {
                        if (this.IsRedoEnable)
                            this.Redo();
                    });
                }
                return _redoCommand;
            }
        }

        /// <summary>
        /// Deletes only the deletable part of the selection in a single "DeleteObject" undo step,
        /// and shows the popup when protected text was among the selection.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new DelegateCommand(() =>
                    {
                        if (_selectIDs.Count == 0)
                            return;

                        List<int> deleteIDs = new List<int>();
                        bool hasCannotDeleteText;
                        // Example: a user-added text plus a template title text gives one ID to
                        // delete and sets the flag, so the user text goes and the popup appears.
                        this.GetExcuteDeleteIDs(deleteIDs, out hasCannotDeleteText);
                        if (deleteIDs.Count > 0)
                        {
                            // IDs leave the selection before the elements are deleted, so
                            // ResetSelectTab never looks up an element that is already gone.
                            this.RemoveSelectID(deleteIDs);
                            this.BeginUndo("DeleteObject");
                            this.m_dataMgr.DeleteElements(deleteIDs);
                            this.EndUndo(true);
                        }
                        if (hasCannotDeleteText)
                        {
                            this.IsShowPopup = true;
                        }
                    });
                }
                return _deleteCommand;
            }
        }

        /// <summary>
        /// Walks every element in the data manager's order and keeps the ones in the expanded
        /// selection (group members included) that may be deleted. Buttons and texts qualify only
        /// with user-type text; other text sets the flag. Buttons without title text, non-photo
        /// overlays and other types are skipped without setting the flag.
        /// </summary>
        private void GetExcuteDeleteIDs(List<int> ids, out bool hasCannotDeleteText)
        {
            hasCannotDeleteText = false;
            if (_selectIDs.Count == 0)
                return;

            List<IDSMenuElement> elements = new List<IDSMenuElement>();
            uint count = m_dataMgr.GetAllElements(elements);
            if (count == 0)
                return;

            // GetSelectedIDs expands selected groups into their member IDs, so members of a
            // selected group are checked one by one.
            List<int> selectedIDs = this.GetSelectedIDs();
            for (int i = 0; i < count; i++)
            {
                int id = elements[i].ID;
                if (!selectedIDs.Contains(id))
                    continue;

                switch (m_dataMgr.GetElementTypeByID(id))
                {
                    case ElementType.Button:
                        {
                            IDSMenuButton button = m_dataMgr.GetElementByID(id) as IDSMenuButton;
                            IDSMenuText text = m_dataMgr.GetButtonTitleText(button);
                            if (null == text)
                                break;
                            if (text.TextType != TextType.ctUSER)
                                hasCannotDeleteText = true;
                            else
                                ids.Add(id);
                            break;
                        }
                    case ElementType.Text:
                        {
                            IDSMenuText text = m_dataMgr.GetElementByID(id) as IDSMenuText;
                            if (null == text)
                                break;
                            if (text.TextType != TextType.ctUSER)
                                hasCannotDeleteText = true;
                            else
                                ids.Add(id);
                            break;
                        }
                    case ElementType.Overlay:
                        {
                            IDSMenuOverlay overlay = m_dataMgr.GetElementByID(id) as IDSMenuOverlay;
                            if (null == overlay)
                                break;
                            if (overlay.OverlayType == OverlayTypes.Photo)
                                ids.Add(id);
                            break;
                        }
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Nudges the selection one reference unit upward. The step is converted to canvas units
        /// first: on a 960x540 canvas, ConvertBack(0, -1) gives deltaY = -1 / 1080 * 540 = -0.5.
        /// Each key press is its own "Basic_Y" undo step.
        /// </summary>
        public ICommand MoveUpCommand
        {
            get
            {
                if (_moveUpCommand == null)
                {
                    _moveUpCommand = new DelegateCommand(() =>
                    {
                        if (_selectIDs.Count > 0)
                        {
                            this.BeginUndo("Basic_Y");
                            double deltaX, deltaY;
                            this.ConvertBack(0, -1, out deltaX, out deltaY);
                            this.Move(0, deltaY);
                            this.EndUndo(true);
                        }
                    });
                }
                return _moveUpCommand;
            }
        }

        /// <summary>
        /// Mirror of MoveUpCommand with +1 on the y axis.
        /// </summary>
        public ICommand MoveDownCommand
        {
            get
            {
                if (_moveDownCommand == null)
                {
                    _moveDownCommand = new DelegateCommand(() =>
                    {
                        if (_selectIDs.Count > 0)
                        {
                            this.BeginUndo("Basic_Y");
                            double deltaX, deltaY;
                            this.ConvertBack(0, 1, out deltaX, out deltaY);
                            this.Move(0, deltaY);
                            this.EndUndo(true);
                        }
                    });
                }
                return _moveDownCommand;
            }
        }

        /// <summary>
        /// Horizontal nudge: on a 960x540 canvas, ConvertBack(-1, 0) gives deltaX = -0.5, recorded
        /// as a "Basic_X" undo step.
        /// </summary>
        public ICommand MoveLeftCommand
        {
            get
            {
                if (_moveLeftCommand == null)
                {
                    _moveLeftCommand = new DelegateCommand(() =>
                    {
                        if (_selectIDs.Count > 0)
                        {
                            this.BeginUndo("Basic_X");
                            double deltaX, deltaY;
                            this.ConvertBack(-1, 0, out deltaX, out deltaY);
                            this.Move(deltaX, 0);
                            this.EndUndo(true);
                        }
                    });
                }
                return _moveLeftCommand;
            }
        }

        /// <summary>
        /// Mirror of MoveLeftCommand with +1 on the x axis.
        /// </summary>
        public ICommand MoveRightCommand
        {
            get
            {
                if (_moveRightCommand == null)
                {
                    _moveRightCommand = new DelegateCommand(() =>
                    {
                        if (_selectIDs.Count > 0)
                        {
                            this.BeginUndo("Basic_X");
                            double deltaX, deltaY;
                            this.ConvertBack(1, 0, out deltaX, out deltaY);
                            this.Move(deltaX, 0);
                            this.EndUndo(true);
                        }
                    });
                }
                return _moveRightCommand;
            }
        }

        /// <summary>
        /// Write-only; the value must contain "{0}" where the rejected file name should appear.
        /// </summary>
        public string ImportFiletypeInvalidMessage
        {
            set
            {
                this._importFiletypeInvalidMessage = value;
            }
        }

        #region background

        /// <summary>
        /// Read-only to the view; RefreshBackgroundProperty updates the field and raises the
        /// change.
        /// </summary>
        public bool IsBackgroundVideoType
        {
            get
            {
                return this._isBackgroundVideoType;
            }
        }

        /// <summary>
        /// Setting it writes the mute state to the model as its own undo step; no change
        /// notification is raised here, RefreshBackgroundProperty raises it after re-reading.
        /// </summary>
        public bool BackgroundMute
        {
            get
            {
                return this._backgroundMute;
            }
            set
            {
                if (this._backgroundMute != value)
                {
                    this._backgroundMute = value;
                    this.SetBackgroundMute(value);
                }
            }
        }

        public bool IsMenuBackgroundModified
        {
            get
            {
                return this._IsMenuBackgroundModified;
            }
            set
            {
                if (this._IsMenuBackgroundModified != value)
                {
                    this._IsMenuBackgroundModified = value;
                    this.OnPropertyChanged("IsMenuBackgroundModified");
                }
            }
        }

        /// <summary>
        /// Set by RefreshBackgroundProperty; true only for a modified video background that uses
        /// its own audio.
        /// </summary>
        public bool IsUseBackgroundAudio { get => _IsUseBackgroundAudio; set { if (_IsUseBackgroundAudio != value) { _IsUseBackgroundAudio = value; OnPropertyChanged(nameof(IsUseBackgroundAudio)); } } }

        public bool IsBackgroundLoopPlay
        {
            get
            {
                return this._isBackgroundLoopPlay;
            }
            set
            {
                if (this._isBackgroundLoopPlay != value)
                {
                    this._isBackgroundLoopPlay = value;
                    this.OnPropertyChanged("IsBackgroundLoopPlay");
                }
            }
        }

        public bool IsBkgFadeEnabled
        {
            get
            {
                return this._isBkgFadeEnabled;
            }
            set
            {
                if (this._isBkgFadeEnabled != value)
                {
                    this._isBkgFadeEnabled = value;
                    this.OnPropertyChanged("IsBkgFadeEnabled");
                }
            }
        }

        /// <summary>
        /// Every change goes straight to the model through SetMenuBackgroundCropMode, which also
        /// pauses the player and redraws, so several operations set it to false before they edit
        /// the background.
        /// </summary>
        public bool IsBackgroundCropChecked
        {
            get
            {
                return this._isBackgroundCropChecked;
            }
            set
            {
                if (this._isBackgroundCropChecked != value)
                {
                    this._isBackgroundCropChecked = value;
                    this.SetMenuBackgroundCropMode(value);
                    this.OnPropertyChanged("IsBackgroundCropChecked");
                }
            }
        }

        /// <summary>
        /// Value in dB. It is rounded to a whole number with Convert.ToInt32, which rounds halves
        /// to even (2.5 becomes 2, 3.5 becomes 4), then written through an undo step; no change
        /// notification is raised here.
        /// </summary>
        public double BackgroundVolume
        {
            get
            {
                return this._backgroundVolume;
            }
            set
            {
                if (DoubleEquals(value, this._backgroundVolume))
                    return;

                this._backgroundVolume = System.Convert.ToInt32(value);
                this.SetBackgroundVolume(this._backgroundVolume);
            }
        }

        /// <summary>
        /// Set by RefreshProperty as the inverse of the model's fill setting.
        /// </summary>
        public bool IsBackgroundFit
        {
            get
            {
                return this._isBackgroundFit;
            }
            set
            {
                if (this._isBackgroundFit != value)
                {
                    this._isBackgroundFit = value;
                    this.OnPropertyChanged("IsBackgroundFit");
                }
            }
        }

        /// <summary>
        /// Writes a dB volume as one undo step. The bottom of the range (MinVolume, -31) mutes
        /// instead; otherwise a muted background is unmuted and the linear value is stored. Always
        /// returns true.
        /// </summary>
        private bool SetBackgroundVolume(double volume)
        {
            this.BeginUndo("SetBackgroundVolume");
            if (DoubleEquals(volume, this.MinVolume))
            {
                // The step is committed only if muting succeeded, and the volume itself is left
                // untouched.
                this.EndUndo(this.m_dataMgr.SetMenuBackgroundMute(true));
                return true;
            }

            // Reads the cached flag; the field itself is left unchanged here and is re-read by
            // RefreshBackgroundProperty.
            if (this._backgroundMute)
            {
                this.m_dataMgr.SetMenuBackgroundMute(false);
            }
            // Example: -10 dB is stored as 10^(-1) = 0.1 and 0 dB as 1.0.
            bool bRet = this.m_dataMgr.SetMenuBackgroundVolume(this.DBVolumeToNormalVolume(volume));
            this.EndUndo(bRet);
            return true;
        }

        /// <summary>
        /// Pauses the preview and sets background fade in/out directly, outside any
        /// BeginUndo/EndUndo pair.
        /// </summary>
        public void SetMenuBackgroundFadeEnable(bool enable)
        {
            this.OnPropertyChanged("PauseBackgroundPlayer");
            this.m_dataMgr.SetMenuBackgroundFadeInOut(enable);
        }

        /// <summary>
        /// Shows an ownerless single-file dialog and returns "" when it is cancelled; callers rely
        /// on File.Exists("") being false.
        /// </summary>
        private string GetFilePathByOpenFileDialog(string Filter, string InitDirectory)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = Filter;
            openFileDialog.FilterIndex = 0;
            openFileDialog.InitialDirectory = InitDirectory;
            openFileDialog.Multiselect = false;
            if (false == openFileDialog.ShowDialog())
                return "";

            return openFileDialog.FileName;
        }

        /// <summary>
        /// Formats the configurable message with the file name and shows it in a plain message box.
        /// </summary>
        private void ShowImportFileTypeInvalidMessage(string fileName)
        {
            string msg = string.Format(_importFiletypeInvalidMessage, fileName);
            MessageBox.Show(msg);
        }

        /// <summary>
        /// Runs inside the open replace-background undo step. It lets the replace go on when there
        /// is no custom music or the new file is a still image; otherwise it asks, removes the
        /// music on OK and returns false on any other answer.
        /// </summary>
        private bool ReplaceBackgroundRemoveMusicProcess(string path)
        {
            if (IsMenuBackgroundMusicModified == false)
                return true;
            if (this.m_dataMgr.IsStillImage(path))
                return true;

            var result = MessageBoxEx.ShowDialog("", _AppController.GetStringResource("Prompt_ReplaceBackground_RemoveMusic"), _AppController.GetStringResource("MessageBox_Process"), _AppController.GetStringResource("MessageBox_Cancel"));
            if (result != MessageBoxResult.OK)
                return false; //user abort process
            this.m_dataMgr.RemoveMenuBackgroundMusic();
            return true;
        }

        /// <summary>
        /// The default result has CancleImport set, so an invalid file or a missing
        /// VideoTrimProcesser cancels the import; a background can only be replaced when the view
        /// has supplied the trim handler.
        /// </summary>
        private TrimParameter ReplaceBackgroundTrimProcess(string strMediaFile)
        {
            TrimParameter param = new TrimParameter { FilePath = strMediaFile, CancleImport = true };  //default param
            if (!this.m_dataMgr.IsMediaFileValid(strMediaFile))
            {
                ShowImportFileTypeInvalidMessage(Path.GetFileName(strMediaFile));
                return param;
            }
            if (VideoTrimProcesser != null)
                param = VideoTrimProcesser(strMediaFile);
            return param;
        }

        /// <summary>
        /// Applies the trimmed media to the current menu or to all menus as the trim dialog chose;
        /// any other ApplyType leaves the result false. The background audio is unmuted afterwards
        /// in every case.
        /// </summary>
        private bool ReplaceBackgroundProcess(TrimParameter trimParameter)
        {
            this.IsBackgroundCropChecked = false;
            bool result = false;
            if (trimParameter.ApplyType == TrimApplyType.ApplyToOne)
                result = this.m_dataMgr.ReplaceMenuBackground(trimParameter.FilePath, trimParameter.TrimInPointTime, trimParameter.TrimOutPointTime);
            else if (trimParameter.ApplyType == TrimApplyType.ApplyToAll)
                result = this.m_dataMgr.ReplaceAllMenuBackground(trimParameter.FilePath, trimParameter.TrimInPointTime, trimParameter.TrimOutPointTime);

            this.m_dataMgr.SetMenuBackgroundMute(false);

            return result;
        }

        /// <summary>
        /// Full replace flow: pause, pick a file, validate, trim, then one "ReplaceMenuBackground"
        /// undo step that may first remove music. It returns false only before the undo step opens;
        /// once the step is open it returns true, even when the user declines or the replace fails.
        /// </summary>
        private bool ReplaceBackgroundInternal()
        {
            this.OnPropertyChanged("PauseBackgroundPlayer");
            string strMediaFile = GetFilePathByOpenFileDialog(UtilityFunction.FileTypeOf_GetMediaFileExtensionForOpenfileDialog(), Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures));
            // A cancelled dialog gives "", which fails this check.
            if (!File.Exists(strMediaFile))
                return false;
            if (!this.m_dataMgr.IsMediaFileValid(strMediaFile))
            {
                ShowImportFileTypeInvalidMessage(Path.GetFileName(strMediaFile));
                return false;
            }

            TrimParameter trimParameter = this.ReplaceBackgroundTrimProcess(strMediaFile);
            if (trimParameter.CancleImport)
                return false;

            this.BeginUndo("ReplaceMenuBackground");

            bool replaceMusicAgree = this.ReplaceBackgroundRemoveMusicProcess(trimParameter.FilePath);
            if (!replaceMusicAgree)
            {
                // The user declined removing the music, so the opened step is dropped and nothing
                // changes.
                this.EndUndo(false);
                return true;
            }

            bool bRet = this.ReplaceBackgroundProcess(trimParameter);
            // The step is committed only if the replace succeeded.
            this.EndUndo(bRet);

            return true;
        }

        public bool ReplaceBackground()
        {
            return this.ReplaceBackgroundInternal();
        }

        /// <summary>
        /// Turns crop off, then removes the background in a "RemoveBackground" undo step committed
        /// on success.
        /// </summary>
        public void RemoveBackground()
        {
            this.IsBackgroundCropChecked = false;
            this.BeginUndo("RemoveBackground");
            this.OnPropertyChanged("PauseBackgroundPlayer");
            bool bRet = this.m_dataMgr.RemoveMenuBackground();
            this.EndUndo(bRet);
        }

        /// <summary>
        /// isFit picks between fitting and filling the menu area, as one undo step.
        /// </summary>
        public void ResizeBackground(bool isFit)
        {
            this.BeginUndo("ResizeBackground");
            this.OnPropertyChanged("PauseBackgroundPlayer");
            bool bRet = this.m_dataMgr.ResizeMenuBackground(isFit);// zoom or fit
            this.EndUndo(bRet);
        }

        /// <summary>
        /// Re-reads every background field from the model. Fields are written directly rather than
        /// through setters, because the BackgroundMute and BackgroundVolume setters would write
        /// back to the model and open undo steps.
        /// </summary>
        public void RefreshBackgroundProperty()
        {
            // Uses the old flag before it is re-read: crop is switched off while the menu still
            // has its unmodified background.
            if (this.IsMenuBackgroundModified == false)
                this.IsBackgroundCropChecked = false;
            this.IsMenuBackgroundModified = this.m_dataMgr.IsMenuBackgroundModified();
            this.IsUseBackgroundAudio = this.m_dataMgr.IsMenuBackgroundVideoType() && this.IsMenuBackgroundModified && m_dataMgr.GetIsUseNativeBackgroundAudio();
            this._isBackgroundVideoType = this.m_dataMgr.IsMenuBackgroundVideoType();
            this.IsBackgroundLoopPlay = this.m_dataMgr.GetIsMenuBackgroundLoopPlay();
            this._backgroundMute = this.m_dataMgr.GetMenuBackgroundMute();
            // A muted background shows the slider at MinVolume; otherwise the linear value is
            // shown in dB, for example 0.1 as -10.
            this._backgroundVolume = this._backgroundMute ? this.MinVolume : this.NormalVolumeToDBVolume(this.m_dataMgr.GetMenuBackgroundVolume());
            this._isBkgFadeEnabled = this.m_dataMgr.GetMenuBackgroundFadeInEnable();

            this.IsMenuBackgroundMusicModified = this.m_dataMgr.IsMenuBackgroundMusicModified();

            this.OnPropertyChanged("BackgroundMute");
            this.OnPropertyChanged("IsBackgroundVideoType");
            this.OnPropertyChanged("BackgroundVolume");
            this.OnPropertyChanged("IsBkgFadeEnabled");
        }

        /// <summary>
        /// Argument order is top, left, bottom, right, narrowed to float. It is not wrapped in an
        /// undo step.
        /// </summary>
        public void SetMenuBackgroundCrop(double top, double left, double bottom, double right)
        {
            this.OnPropertyChanged("PauseBackgroundPlayer");
            this.m_dataMgr.SetMenuBackgroundCrop((float)top, (float)left, (float)bottom, (float)right);
            this.OnPropertyChanged("ProjectData");
        }

        /// <summary>
        /// Always returns true; the model result only decides whether the undo step is committed.
        /// </summary>
        private bool SetBackgroundMute(bool mute)
        {
            this.BeginUndo("SetMenuBackgroundAudioMute");
            bool bRet = this.m_dataMgr.SetMenuBackgroundMute(mute);
            this.EndUndo(bRet);
            return true;
        }

        /// <summary>
        /// Called by the IsBackgroundCropChecked setter; pauses the preview and redraws around the
        /// mode change.
        /// </summary>
        public void SetMenuBackgroundCropMode(bool isCrop)
        {
            this.OnPropertyChanged("PauseBackgroundPlayer");
            this.m_dataMgr.SetMenuBackgroundCropMode(isCrop);
            this.OnPropertyChanged("ProjectData");
        }
        #endregion

        /// <summary>
        /// Absolute tolerance of 1e-6: 0.1 + 0.2 and 0.3 differ by about 5.5e-17 and count as
        /// equal, while -10 and -10.00001 differ by 1e-5 and do not.
        /// </summary>
        public static bool DoubleEquals(double value1, double value2)
        {
            double epsilon = 0.000001;
            return value1 == value2 || Math.Abs(value1 - value2) < epsilon;
        }

        #endregion

        #region ViewBasiceProperty

        #region theme List
        /// <summary>
        /// Async void: OnLoaded continues before the themes arrive, and TemplateList is set, with a
        /// change notification, only when loading finishes. It loads only once, while the list is
        /// still null.
        /// </summary>
        private async void InitBasic()
        {
            if (TemplateList == null)
            {
                TemplateList = await ThemeContainer.GetAllThemesForTemplateDesignerAsync(_AppController.AppRootPath, GetStringResourceFromApplicationController("Custom_Themes_Folder"), true);
            }

        }

        private ICollectionView _TemplateList = null;
        /// <summary>
        /// Until it is set, the preset display-name lookups fall back to the raw names.
        /// </summary>
        public ICollectionView TemplateList
        {
            get
            {
                return _TemplateList;
            }
            set
            {
                if (_TemplateList != value)
                {
                    _TemplateList = value;
                    OnPropertyChanged("TemplateList");
                }
            }
        }
        #endregion

        #region apply theme

        /// <summary>
        /// Loads the template into a separate project object, detaches its main and chapter menus,
        /// and hands them to the data manager in one "ApplyTemplate" undo step, then reapplies the
        /// title formats. The result is the load result, which stays true if either menu is missing
        /// and nothing is applied.
        /// </summary>
        public bool ApplyTemplate(string strTemplatePath)
        {
            if (string.IsNullOrEmpty(strTemplatePath))
                return false;

            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            CDSProjectData tempProjectData = null;
            // The selection is cleared first because the applied menus bring their own elements.
            ClearSelectIDs(false);
            this.IsEnterTextEdit = false;

            bool bRet = m_dataMgr.LoadTemplate(strTemplatePath, ref tempProjectData);
            if (bRet && null != tempProjectData)
            {
                var mainMenu = m_dataMgr.GetMainMenu(tempProjectData);
                var chapterMenu = m_dataMgr.GetChapterMenu(tempProjectData);
                if (null != mainMenu && null != chapterMenu)
                {
                    ((IDSProjectData)tempProjectData).RemoveMenu(mainMenu.ID);
                    ((IDSProjectData)tempProjectData).RemoveMenu(chapterMenu.ID);

                    BeginUndo("ApplyTemplate");

                    bRet = m_dataMgr.ApplyTemplate(tempProjectData, mainMenu, chapterMenu);
                    this.EndUndo(bRet);
                    m_dataMgr.SetRootMenuTitleText(m_dataMgr.GetMainMenu(null), VideoTitleFormat);
                    m_dataMgr.SetRootMenuTitleText(m_dataMgr.GetChapterMenu(null), ChapterTitleFormat);

                    this.OnPropertyChanged("ProjectData");
                }
            }

            System.Windows.Input.Mouse.OverrideCursor = null;
            return bRet;
        }

        #endregion

        /// <summary>
        /// Bindable position field. In this class only BasicRotation among the Basic values is
        /// written, from the selected element's rectangle.
        /// </summary>
        private double _basicX = 0;
        public double BasicX
        {
            get
            {
                return _basicX;
            }
            set
            {
                if (_basicX != value)
                {
                    _basicX = value;
                    OnPropertyChanged("BasicX");
                }
            }
        }

        private double _basicY = 0;
        public double BasicY
        {
            get
            {
                return _basicY;
            }
            set
            {
                if (_basicY != value)
                {
                    _basicY = value;
                    OnPropertyChanged("BasicY");
                }
            }
        }

        private double _basicWidth = 0;
        public double BasicWidth
        {
            get
            {
                return _basicWidth;
            }
            set
            {
                if (_basicWidth != value)
                {
                    _basicWidth = value;
                    OnPropertyChanged("BasicWidth");
                }
            }
        }

        private double _basicHeight = 0;
        public double BasicHeight
        {
            get
            {
                return _basicHeight;
            }
            set
            {
                if (_basicHeight != value)
                {
                    _basicHeight = value;
                    OnPropertyChanged("BasicHeight");
                }
            }
        }

        private double _basicRotation = 0;
        public double BasicRotation
        {
            get
            {
                return _basicRotation;
            }
            set
            {
                if (_basicRotation != value)
                {
                    _basicRotation = value;
                    OnPropertyChanged("BasicRotation");
                }
            }
        }

        /// <summary>
        /// CanEditAlignment and CanSetBasicProperty are computed from this and IsSelectMulti on
        /// read; no change notification is raised for them here.
        /// </summary>
        private bool _isSelectOne = false;
        public bool IsSelectOne
        {
            get
            {
                return _isSelectOne;
            }
            set
            {
                if (_isSelectOne != value)
                {
                    _isSelectOne = value;
                    OnPropertyChanged("IsSelectOne");
                }
            }
        }

        private bool _isSelectMulti = false;
        public bool IsSelectMulti
        {
            get
            {
                return _isSelectMulti;
            }
            set
            {
                if (_isSelectMulti != value)
                {
                    _isSelectMulti = value;
                    OnPropertyChanged("IsSelectMulti");
                }
            }
        }

        public bool CanEditAlignment
        {
            get
            {
                return _isSelectOne || _isSelectMulti;
            }
        }

        public bool CanSetBasicProperty
        {
            get
            {
                return _isSelectOne;
            }
        }

        /// <summary>
        /// Starts true and is not changed in this class.
        /// </summary>
        private bool _canSetSize = true;
        public bool CanSetSize
        {
            get
            {
                return _canSetSize;
            }
            set
            {
                if (_canSetSize != value)
                {
                    _canSetSize = value;
                    OnPropertyChanged("CanSetSize");
                }
            }
        }

        private bool _canGroup = false;
        public bool CanGroup
        {
            get
            {
                return _canGroup;
            }
            set
            {
                if (_canGroup != value)
                {
                    _canGroup = value;
                    OnPropertyChanged("CanGroup");
                }
            }
        }

        private bool _canUngroup = false;
        public bool CanUngroup
        {
            get
            {
                return _canUngroup;
            }
            set
            {
                if (_canUngroup != value)
                {
                    _canUngroup = value;
                    OnPropertyChanged("CanUngroup");
                }
            }
        }

        private bool _cropEnable = false;
        public bool CropEnable
        {
            get
            {
                return _cropEnable;
            }
            set
            {
                if (_cropEnable != value)
                {
                    _cropEnable = value;
                    OnPropertyChanged("CropEnable");
                }
            }
        }

        /// <summary>
        /// Also raises "RefreshCanvas" so the canvas redraws when crop mode changes.
        /// </summary>
        private bool _cropChceked = false;
        public bool CropChecked
        {
            get
            {
                return _cropChceked;
            }
            set
            {
                if (_cropChceked != value)
                {
                    _cropChceked = value;
                    OnPropertyChanged("CropChecked");
                    OnPropertyChanged("RefreshCanvas");
                }
            }
        }

        /// <summary>
        /// Position limits start at the reference space, 0..1920 horizontally and 0..1080
        /// vertically.
        /// </summary>
        private double _minPosXValue = 0;
        public double MinPosXValue
        {
            get
            {
                return _minPosXValue;
            }
            set
            {
                if (_minPosXValue != value)
                {
                    _minPosXValue = value;
                    OnPropertyChanged("MinPosXValue");
                }
            }
        }

        private double _maxPosXValue = STANDARD_WIDTH;
        public double MaxPosXValue
        {
            get
            {
                return _maxPosXValue;
            }
            set
            {
                if (_maxPosXValue != value)
                {
                    _maxPosXValue = value;
                    OnPropertyChanged("MaxPosXValue");
                }
            }
        }

        private double _minPosYValue = 0;
        public double MinPosYValue
        {
            get
            {
                return _minPosYValue;
            }
            set
            {
                if (_minPosYValue != value)
                {
                    _minPosYValue = value;
                    OnPropertyChanged("MinPosYValue");
                }
            }
        }

        private double _maxPosYValue = STANDARD_HEIGHT;
        public double MaxPosYValue
        {
            get
            {
                return _maxPosYValue;
            }
            set
            {
                if (_maxPosYValue != value)
                {
                    _maxPosYValue = value;
                    OnPropertyChanged("MaxPosYValue");
                }
            }
        }

        private double _minWValue = 0;
        public double MinWValue
        {
            get
            {
                return _minWValue;
            }
            set
            {
                if (_minWValue != value)
                {
                    _minWValue = value;
                    OnPropertyChanged("MinWValue");
                }
            }
        }

        /// <summary>
        /// Both the width and height maxima start at 1080.
        /// </summary>
        private double _maxWValue = 1080;
        public double MaxWValue
        {
            get
            {
                return _maxWValue;
            }
            set
            {
                if (_maxWValue != value)
                {
                    _maxWValue = value;
                    OnPropertyChanged("MaxWValue");
                }
            }
        }

        private double _minHValue = 0;
        public double MinHValue
        {
            get
            {
                return _minHValue;
            }
            set
            {
                if (_minHValue != value)
                {
                    _minHValue = value;
                    OnPropertyChanged("MinHValue");
                }
            }
        }

        private double _maxHValue = 1080;
        public double MaxHValue
        {
            get
            {
                return _maxHValue;
            }
            set
            {
                if (_maxHValue != value)
                {
                    _maxHValue = value;
                    OnPropertyChanged("MaxHValue");
                }
            }
        }

        private int _orderSelectIndex = 0;
        public int OrderSelectIndex
        {
            get
            {
                return _orderSelectIndex;
            }
            set
            {
                if (_orderSelectIndex != value)
                {
                    _orderSelectIndex = value;
                    OnPropertyChanged("OrderSelectIndex");
                }
            }
        }

        /// <summary>
        /// Ordered selection of element or group IDs. The first entry is the one Resize and Rotate
        /// act on and the anchor for relative alignment. SelectElement does not check for
        /// duplicates, and the getter hands out the live list, so changing it directly skips
        /// ResetSelectTab.
        /// </summary>
        private List<int> _selectIDs = new List<int>();
        public List<int> SelectIDs
        {
            get
            {
                return _selectIDs;
            }
        }

        /// <summary>
        /// Appends the ID; bSetTab recomputes the panel from the new selection and bRefresh redraws
        /// the canvas.
        /// </summary>
        public void SelectElement(int id, bool bRefresh = false, bool bSetTab = true)
        {
            _selectIDs.Add(id);
            if (bSetTab)
                ResetSelectTab();
            if (bRefresh)
                OnPropertyChanged("RefreshCanvas");
        }

        /// <summary>
        /// Same flags as SelectElement; with bSetTab the panel goes back to None.
        /// </summary>
        public void ClearSelectIDs(bool bRefresh = false, bool bSetTab = true)
        {
            _selectIDs.Clear();
            if (bSetTab)
                ResetSelectTab();
            if (bRefresh)
                OnPropertyChanged("RefreshCanvas");
        }

        /// <summary>
        /// The caller's list becomes the selection itself, not a copy, so later changes to that
        /// list change the selection.
        /// </summary>
        public void ResetSelectIDs(List<int> ids)
        {
            _selectIDs = ids;
            ResetSelectTab();
        }

        /// <summary>
        /// List.Remove drops only the first match, so an ID added twice stays selected once. The
        /// panel is recomputed once at the end.
        /// </summary>
        public void RemoveSelectID(List<int> ids)
        {
            for (int i = 0; i < ids.Count; i++)
            {
                if (_selectIDs.Contains(ids[i]))
                    _selectIDs.Remove(ids[i]);
            }
            ResetSelectTab();
        }

        public bool ContainID(int id)
        {
            return _selectIDs.Contains(id);
        }

        /// <summary>
        /// Same selection-count branches as ResetSelectTab, but it does not change the tab. For a
        /// single non-photo overlay it also unchecks crop; a single item of any other type leaves
        /// the crop flags as they were.
        /// </summary>
        public void RefreshBasicProperty()
        {
            if (_selectIDs.Count == 1)
            {
                ElementType type = m_dataMgr.GetElementTypeByID(_selectIDs[0]);
                IDSMenuElement element = m_dataMgr.GetElementByID(_selectIDs[0]);

                Point center; Size size; double rotate;
                GetElementRectByID(_selectIDs[0], out center, out size, out rotate);

                this.BasicRotation = rotate;

                this.IsSelectOne = true;
                this.IsSelectMulti = false;

                if (type == ElementType.Group)
                {
                    this.CanGroup = false;
                    this.CanUngroup = true;
                }
                else
                {
                    this.CanGroup = false;
                    this.CanUngroup = false;
                }

                if (type == ElementType.Overlay)
                {
                    IDSMenuOverlay overlay = element as IDSMenuOverlay;
                    CropEnable = (overlay.OverlayType == OverlayTypes.Photo);
                    if (!CropEnable)
                        CropChecked = false;
                }
            }
            else if (_selectIDs.Count > 1)
            {
                this.IsSelectOne = false;
                this.IsSelectMulti = true;

                this.CanGroup = true;
                this.CanUngroup = false;

                CropEnable = false;
                CropChecked = false;
            }
            else
            {
                this.IsSelectOne = false;
                this.IsSelectMulti = false;

                CanGroup = false;
                CanUngroup = false;

                CropEnable = false;
                CropChecked = false;
            }
        }

        /// <summary>
        /// Returns the center, size and rotation for any selectable ID, dispatching on its type; an
        /// unknown type or a missing element leaves all three at zero.
        /// </summary>
        public void GetElementRectByID(int id, out Point center, out Size size, out double rotate)
        {
            ElementType type = m_dataMgr.GetElementTypeByID(id);

            center = new Point(0, 0);
            size = new Size(0, 0);
            rotate = 0;

            if (type == ElementType.Button)
            {
                IDSMenuButton button = m_dataMgr.GetElementByID(id) as IDSMenuButton;
                if (null == button)
                    return;

                float rot = 0;

                m_dataMgr.GetButtonBoundingRect(button, ref center, ref size, out rot);
                rotate = rot;
            }
            else if (type == ElementType.Text)
            {
                IDSMenuText text = m_dataMgr.GetElementByID(id) as IDSMenuText;
                if (null == text)
                    return;

                float rot = 0;

                m_dataMgr.GetTextBoundingRect(text, ref center, ref size, out rot);
                rotate = rot;
            }
            else if (type == ElementType.Group)
            {
                IGroupInfoNode group = m_dataMgr.GetGroupByGroupID(id);
                if (null == group)
                    return;

                // Groups have their own stored rectangle and rotation, separate from their
                // members.
                m_dataMgr.GetGroupRect(group.ID, ref center, ref size);
                double rot = 0;
                m_dataMgr.GetGroupRotation(group.ID, out rot);
                rotate = rot;
            }
            else if (type == ElementType.Overlay)
            {
                IDSMenuOverlay overlay = m_dataMgr.GetElementByID(id) as IDSMenuOverlay;
                if (null == overlay)
                    return;

                float rot = 0.0f;

                m_dataMgr.GetOverlayBoundingRect(overlay, ref center, ref size, out rot);
                rotate = rot;
            }
        }

        /// <summary>
        /// Deltas are in canvas units, as produced by ConvertBack. Each selected entry moves
        /// independently, and a group moves its rectangle along with all its members.
        /// </summary>
        public void Move(double deltaX, double deltaY)
        {
            for (int i = 0; i < _selectIDs.Count; i++)
            {
                MoveObject(_selectIDs[i], deltaX, deltaY);
            }
        }

        /// <summary>
        /// Acts only on the first selected ID; a group is scaled member by member through
        /// ResizeGroup.
        /// </summary>
        public void Resize(Point center, Size size)
        {
            if (_selectIDs == null || _selectIDs.Count == 0)
                return;
            ElementType type = m_dataMgr.GetElementTypeByID(_selectIDs[0]);
            if (type == ElementType.Group)
                ResizeGroup(_selectIDs[0], center, size);
            else
                Resize(_selectIDs[0], center, size);
        }

        public void Resize(int id, Point center, Size size)
        {
            IDSMenuElement element = m_dataMgr.GetElementByID(id);
            if (null == element)
                return;
            // Writes the rectangle as given, without checking limits.
            m_dataMgr.SetElementBoundingRect(element, ref center, ref size);
        }

        public void Rotate(double rotate)
        {
            if (_selectIDs == null || _selectIDs.Count == 0)
                return;
            ElementType type = m_dataMgr.GetElementTypeByID(_selectIDs[0]);
            if (type == ElementType.Group)
                RotateGroup(_selectIDs[0], rotate);
            else
                Rotate(_selectIDs[0], rotate);
        }

        /// <summary>
        /// For a button that has a bound text, the rotation is applied to that text element instead
        /// of the button.
        /// </summary>
        public void Rotate(int id, double rotate)
        {
            IDSMenuElement element = m_dataMgr.GetElementByID(id);
            if (null == element)
                return;
            IDSMenuButton button = element as IDSMenuButton;
            if (null != button)
            {
                IDSMenuElement textElement = button.GetButtonBindText() as IDSMenuElement;
                if (null != textElement)
                    element = textElement;
            }

            m_dataMgr.SetElementRotation(element, (float)rotate);
        }

        /// <summary>
        /// Scales every member about the group's top-left corner and then rebuilds the group
        /// rectangle from the members, so the center passed in is not used. Example: group left
        /// 100, width 200, new width 300 gives ratio 1.5 and deltaX = 100 - 150 = -50; a member
        /// spanning 100..200 scales to 150..300, so its center moves from 150 to 225 - 50 = 175 and
        /// the left edge stays at 100.
        /// </summary>
        public void ResizeGroup(int id, Point center, Size size)
        {
            IGroupInfoNode group = m_dataMgr.GetGroupByGroupID(id);
            if (null == group)
                return;
            double groupRot;
            Point groupCenter;
            Size groupSize;
            this.GetElementRectByID(id, out groupCenter, out groupSize, out groupRot);
            double widthRatio = size.Width / groupSize.Width;
            double heightRatio = size.Height / groupSize.Height;
            double left = groupCenter.X - groupSize.Width / 2;
            double top = groupCenter.Y - groupSize.Height / 2;
            // Shift that puts the scaled top-left corner back where it was, since scaling
            // multiplies all coordinates, the corner included.
            double deltaX = left - widthRatio * left;
            double deltaY = top - heightRatio * top;
            int elementCount;
            group.GetGroupSize(out elementCount);
            double l = double.MaxValue;
            double r = double.MinValue;
            double t = double.MaxValue;
            double b = double.MinValue;
            for (int i = 0; i < elementCount; i++)
            {
                int elementId = 0;
                group.GetElementIDInGroup(i, ref elementId);
                double l2, t2, r2, b2, rot;
                Point elementCenter; Size elementSize;
                this.GetElementRectByID(elementId, out elementCenter, out elementSize, out rot);
                UtilityFunctionClass.GetBoundary(elementCenter, elementSize, rot, out l2, out r2, out t2, out b2);

                l2 *= widthRatio;
                r2 *= widthRatio;
                t2 *= heightRatio;
                b2 *= heightRatio;

                var elementCenter2 = new Point(l2 + (r2 - l2) / 2 + deltaX, t2 + (b2 - t2) / 2 + deltaY);
                // The member's size is derived from its rotation, its old size and the scaled
                // boundary corners.
                var elementSize2 = UtilityFunctionClass.GetSizeWithRotation(rot, elementSize, new Point(l2, t2), new Point(r2, b2));
                this.Resize(elementId, elementCenter2, elementSize2);
                // The boundary is measured again after placing the member, so the group rectangle
                // encloses where members actually ended up.
                UtilityFunctionClass.GetBoundary(elementCenter2, elementSize2, rot, out l2, out r2, out t2, out b2);

                l = Math.Min(l, l2);
                t = Math.Min(t, t2);
                r = Math.Max(r, r2);
                b = Math.Max(b, b2);
            }
            size = new Size(r - l, b - t);
            center = new Point(l + size.Width / 2, t + size.Height / 2);
            SetGroupRect(id, center, size);
        }

        /// <summary>
        /// Rotates the members about the group center by the difference between the new and stored
        /// group angles: a group at 10° set to 30° turns each member by 20°, and passing the
        /// current angle changes nothing. The new angle is then stored on the group.
        /// </summary>
        public void RotateGroup(int id, double rotate)
        {
            IGroupInfoNode group = m_dataMgr.GetGroupByGroupID(id);
            if (null == group)
                return;

            double groupRot;
            Point groupCenter = new Point(0, 0);
            Size groupSize = new Size(0, 0);
            this.GetElementRectByID(id, out groupCenter, out groupSize, out groupRot);

            int elementCount;
            group.GetGroupSize(out elementCount);
            for (int i = 0; i < elementCount; i++)
            {
                int elementId = 0;
                group.GetElementIDInGroup(i, ref elementId);

                Point elementCenter;
                Size elementSize;
                double elementRot;
                this.GetElementRectByID(elementId, out elementCenter, out elementSize, out elementRot);
                UtilityFunctionClass.RotateElementInGroup(ref elementCenter, elementSize, ref elementRot, rotate - groupRot, groupCenter);
                // Position is updated before rotation, and each member's size is left as it was.
                this.Resize(elementId, elementCenter, elementSize);
                this.Rotate(elementId, elementRot);
            }
            this.SetGroupRotation(id, rotate);
        }

        /// <summary>
        /// Gathers the groups touched by the selection and the expanded member list, lets the data
        /// manager group them, then fits the first ID in groupList around the members' rotated
        /// bounds. Example: members spanning 100..300 by 50..150 give center (200, 100), size
        /// 200x100 and origin aspect 2. The new group becomes the only selection.
        /// </summary>
        public void Group()
        {
            // groupList is handed to m_dataMgr.Group and its first entry is read afterwards as the
            // group's ID.
            List<int> groupList = this.GetGroupIDs();
            List<int> elementList = this.GetSelectedIDs();
            m_dataMgr.Group(elementList, groupList);

            double left = double.MaxValue;
            double right = double.MinValue;
            double top = double.MaxValue;
            double bottom = double.MinValue;
            for (int i = 0; i < elementList.Count; i++)
            {
                Point center; Size size; double rot;
                this.GetElementRectByID(elementList[i], out center, out size, out rot);
                double l, r, t, b;
                UtilityFunctionClass.GetBoundary(center, size, rot, out l, out r, out t, out b);

                left = Math.Min(l, left);
                right = Math.Max(r, right);
                top = Math.Min(t, top);
                bottom = Math.Max(b, bottom);
            }
            this.SetGroupRect(groupList[0], new Point((left + right) / 2, (top + bottom) / 2), new Size(right - left, bottom - top));
            m_dataMgr.SetGroupOriginAspect(groupList[0], ((right - left)) / (bottom - top));

            this.ClearSelectIDs(false);
            this.SelectElement(groupList[0]);
        }

        /// <summary>
        /// The member list is taken before ungrouping, so afterwards the former members become the
        /// selection.
        /// </summary>
        public void Ungroup()
        {
            List<int> groupList = this.GetGroupIDs();
            List<int> elementList = this.GetSelectedIDs();
            m_dataMgr.UnGroup(groupList);
            this.ResetSelectIDs(elementList);
        }

        public void SetGroupRect(int groupID, Point center, Size size)
        {
            m_dataMgr.SetGroupRect(groupID, ref center, ref size);
        }

        public void SetGroupRotation(int groupID, double rotate)
        {
            m_dataMgr.SetGroupRotation(groupID, rotate);
        }

        /// <summary>
        /// Missing IDs and elements that are not overlays are ignored.
        /// </summary>
        public void SetOverlayCrop(int id, Point center, Size size)
        {
            IDSMenuOverlay overlay = m_dataMgr.GetElementByID(id) as IDSMenuOverlay;
            if (null == overlay)
                return;

            m_dataMgr.SetOverlayCropedRect(overlay, center, size);
        }

        /// <summary>
        /// Each selected ID maps to the group that contains it or, failing that, the group with
        /// that ID. Groups with ID -1 are left out, and the result is distinct in order of first
        /// appearance.
        /// </summary>
        public List<int> GetGroupIDs()
        {
            List<int> groupIDs = new List<int>();
            for (int i = 0; i < _selectIDs.Count; i++)
            {
                IGroupInfoNode group = m_dataMgr.GetGroupByElementID(_selectIDs[i]);
                if (null == group)
                {
                    group = m_dataMgr.GetGroupByGroupID(_selectIDs[i]);
                    if (null == group)
                        continue;
                }
                if (group.ID != -1 && !groupIDs.Contains(group.ID))
                {
                    groupIDs.Add(group.ID);
                }
            }
            return groupIDs;
        }

        /// <summary>
        /// Expands the selection into elements: selected IDs that are not groups are kept, then the
        /// members of every group from GetGroupIDs are added without duplicates. Example: [5, G]
        /// with G holding 7 and 8 gives [5, 7, 8]; if 5 itself sits in group H, H's members are
        /// added too.
        /// </summary>
        public List<int> GetSelectedIDs()
        {
            List<int> groupIDs = this.GetGroupIDs();
            List<int> returnIDs = new List<int>();
            for (int i = 0; i < _selectIDs.Count; i++)
            {
                IGroupInfoNode group = m_dataMgr.GetGroupByGroupID(_selectIDs[i]);
                if (null == group)
                {
                    if (!returnIDs.Contains(_selectIDs[i]))
                        returnIDs.Add(_selectIDs[i]);
                }
            }
            for (int i = 0; i < groupIDs.Count; i++)
            {
                IGroupInfoNode group = m_dataMgr.GetGroupByGroupID(groupIDs[i]);
                if (null == group)
                    continue;
                int elementCount;
                group.GetGroupSize(out elementCount);
                for (int j = 0; j < elementCount; j++)
                {
                    int id = 0;
                    group.GetElementIDInGroup(j, ref id);
                    if (!returnIDs.Contains(id))
                        returnIDs.Add(id);
                }
            }
            return returnIDs;
        }

        /// <summary>
        /// Centering moves each selected item on its own toward the canvas center; the other modes
        /// align items 2..n to the first selected item. The relative branch reads the first ID
        /// without checking for an empty selection.
        /// </summary>
        public void SetAlignment(Alignment align)
        {
            if (align == Alignment.CenterToPage || align == Alignment.CenterToPageHorizontally || align == Alignment.CenterToPageVertically)
            {
                float cw, ch;
                m_dataMgr.getCanvasSize(out cw, out ch);
                for (int i = 0; i < _selectIDs.Count; i++)
                {
                    Point center; Size size; double rot;
                    this.GetElementRectByID(_selectIDs[i], out center, out size, out rot);
                    double l, t, r, b;
                    UtilityFunctionClass.GetBoundary(center, size, rot, out l, out r, out t, out b);

                    // The rotated bounds just computed are replaced by the unrotated box, so
                    // centering uses the element's own center. Example: on 1920x1080 a center of
                    // (400, 300) gives dx = 560 and dy = 240.
                    l = center.X - size.Width / 2; t = center.Y - size.Height / 2;
                    r = center.X + size.Width / 2; b = center.Y + size.Height / 2;

                    double dx = cw / 2 - (r + l) / 2;
                    double dy = ch / 2 - (b + t) / 2;
                    switch (align)
                    {
                        case Alignment.CenterToPage:
                            this.MoveObject(_selectIDs[i], dx, dy);
                            break;
                        case Alignment.CenterToPageHorizontally:
                            this.MoveObject(_selectIDs[i], dx, 0.0);
                            break;
                        case Alignment.CenterToPageVertically:
                            this.MoveObject(_selectIDs[i], 0.0, dy);
                            break;
                        default:
                            break;
                    }
                }
            }
            else
            {
                Point center;
                Size size;
                double rot;
                this.GetElementRectByID(_selectIDs[0], out center, out size, out rot);
                double Left, Top, Right, Bottom;
                // GetBoundary returns left, right, top, bottom in that order, not left, top,
                // right, bottom.
                UtilityFunctionClass.GetBoundary(center, size, rot, out Left, out Right, out Top, out Bottom);

                double l, t, r, b;
                for (int i = 1; i < _selectIDs.Count; i++)
                {
                    Point c;
                    Size s;
                    double rr;
                    this.GetElementRectByID(_selectIDs[i], out c, out s, out rr);
                    UtilityFunctionClass.GetBoundary(c, s, rr, out l, out r, out t, out b);
                    switch (align)
                    {
                        case Alignment.AlignLeft:
                            this.MoveObject(_selectIDs[i], Left - l, 0.0);
                            break;
                        case Alignment.AlignRight:
                            this.MoveObject(_selectIDs[i], Right - r, 0.0);
                            break;
                        case Alignment.AlignTop:
                            this.MoveObject(_selectIDs[i], 0.0, Top - t);
                            break;
                        case Alignment.ALignBottom:
                            this.MoveObject(_selectIDs[i], 0.0, Bottom - b);
                            break;
                        case Alignment.AlignCentersHorizontally:
                            this.MoveObject(_selectIDs[i], (Left + Right) / 2 - (l + r) / 2, 0.0);
                            break;
                        case Alignment.AlignCentersVertically:
                            this.MoveObject(_selectIDs[i], 0.0, (Top + Bottom) / 2 - (t + b) / 2);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Moves one selected entry by canvas-unit deltas. A group shifts its stored rectangle and
        /// passes all its members to the data manager; a plain element is moved alone, and a
        /// missing one is ignored.
        /// </summary>
        private void MoveObject(int id, double deltaX, double deltaY)
        {
            List<IDSMenuElement> elements = new List<IDSMenuElement>();
            IGroupInfoNode group = m_dataMgr.GetGroupByGroupID(id);
            if (null != group)
            {
                Point center = new Point(0, 0);
                Size size = new Size(0, 0);
                m_dataMgr.GetGroupRect(group.ID, ref center, ref size);
                center.X += deltaX;
                center.Y += deltaY;
                m_dataMgr.SetGroupRect(group.ID, ref center, ref size);

                int elementCount;
                group.GetGroupSize(out elementCount);
                for (int i = 0; i < elementCount; i++)
                {
                    int elementID = 0;
                    group.GetElementIDInGroup(i, ref elementID);
                    IDSMenuElement element = m_dataMgr.GetElementByID(elementID);
                    if (null == element)
                        continue;
                    elements.Add(element);
                }
            }
            else
            {
                IDSMenuElement element = m_dataMgr.GetElementByID(id);
                if (null == element)
                    return;
                elements.Add(element);
            }
            m_dataMgr.Move(elements, (float)deltaX, (float)deltaY);
        }

        /// <summary>
        /// Z-order changes apply only when exactly one item is selected.
        /// </summary>
        public void SetOrder(Order order)
        {
            if (_selectIDs.Count == 0 || _selectIDs.Count > 1)
                return;
            m_dataMgr.SetElementZOrder(_selectIDs[0], order);
        }

        /// <summary>
        /// Background and Music open their pickers and then show their tab whatever the outcome.
        /// Media adds an overlay, Content only shows its tab, Text adds the localized default text,
        /// and the navigation-button cases do nothing.
        /// </summary>
        public void Insert(InsertObject inset)
        {
            switch (inset)
            {
                case InsertObject.Background:
                    ReplaceBackground();
                    SelectTab = TabType.Background;
                    break;
                case InsertObject.Music:
                    this.ReplaceBackgroundMusic();
                    SelectTab = TabType.Music;
                    break;
                case InsertObject.Media:
                    AddOverlayObject();
                    break;
                case InsertObject.Content:
                    SelectTab = TabType.Content;
                    break;
                case InsertObject.HomeButton:
                    break;
                case InsertObject.BackButton:
                    break;
                case InsertObject.NextButton:
                    break;
                case InsertObject.PreviousButton:
                    break;
                case InsertObject.Text:
                    AddTextObject(this._AppController.GetStringResource("Template_Designer_Tool_Text_DefaultText"));
                    SelectTab = TabType.Text;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Asks for a media file starting in Pictures and rejects invalid types with a message. The
        /// overlay is added in one "AddOverlay" undo step, committed only if it was created, and
        /// becomes the only selection.
        /// </summary>
        public void AddOverlayObject()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = Cyrofen.MyDVDApp.Utility.UtilityFunction.FileTypeOf_GetMediaFileExtensionForOpenfileDialog();
            dialog.FilterIndex = 0;
            dialog.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            dialog.Multiselect = false;
            if (true == dialog.ShowDialog())
            {
                string fileName = dialog.FileName;
                if (!m_dataMgr.IsMediaFileValid(fileName))
                {
                    ShowImportFileTypeInvalidMessage(Path.GetFileName(fileName));
                    return;
                }
                this.BeginUndo("AddOverlay");
                var overlay = ProjectDataMgr.AddOverlay(fileName);
                bool ok = (overlay != null);
                if (ok)
                {
                    ClearSelectIDs(false, false);
                    SelectElement(overlay.ID);
                }
                EndUndo(ok);
            }
        }

        /// <summary>
        /// Canvas to reference space: on a 960x540 canvas, x = 480 becomes 480 / 960 * 1920 = 960.
        /// </summary>
        public void Convert(double x, double y, out double resX, out double resY)
        {
            float a, b;
            m_dataMgr.getCanvasSize(out a, out b);
            resX = x / a * STANDARD_WIDTH;
            resY = y / b * STANDARD_HEIGHT;
        }

        /// <summary>
        /// Reference space to canvas, the inverse of Convert: on a 960x540 canvas, 1920 becomes
        /// 960.
        /// </summary>
        public void ConvertBack(double x, double y, out double resX, out double resY)
        {
            float a, b;
            m_dataMgr.getCanvasSize(out a, out b);
            resX = x / STANDARD_WIDTH * a;
            resY = y / STANDARD_HEIGHT * b;
        }
        #endregion

        #region ViewContentProperty

        /// <summary>
        /// The file-name value is matched case-insensitively against navigation button paths, and
        /// the name value is the label of that preset, which InitNavBtnPresetList puts first.
        /// </summary>
        public string DEFAULT_NAV_BUTTON_NAME = "Default Style";
        public string DEFAULT_NAV_BUTTON_FILENAME = "Default Style";

        /// <summary>
        /// Path is rebuilt on every read; RefreshContentProperty compares the content button source
        /// against it to detect the None border.
        /// </summary>
        private string _contentNoneBorder
        {
            get
            {
                return System.IO.Path.Combine(UtilityFunctionClass.GetAppDataContentPath(true), "Content\\Buttons\\New Template chapter.png");
            }
        }

        private string _contentNoneBorderHL
        {
            get
            {
                return System.IO.Path.Combine(UtilityFunctionClass.GetAppDataContentPath(true), "Content\\Buttons\\New Template chapter highlight.png");
            }
        }

        /// <summary>
        /// Indices are counts minus one: the default 1 means two rows, and the column default 2
        /// means three columns.
        /// </summary>
        private int m_rowComboBoxSelectedIndex = 1;
        public int RowComboBoxSelectedIndex
        {
            get { return m_rowComboBoxSelectedIndex; }
            set
            {
                if (m_rowComboBoxSelectedIndex != value)
                {
                    m_rowComboBoxSelectedIndex = value;
                    // Clamping runs before the notification; a column change made by LimitRowCol
                    // goes to the field without a ColumnComboBoxSelectedIndex notification.
                    LimitRowCol();
                    OnPropertyChanged("RowComboBoxSelectedIndex");
                }
            }
        }

        private int m_columnComboBoxSelectedIndex = 2;
        public int ColumnComboBoxSelectedIndex
        {
            get { return m_columnComboBoxSelectedIndex; }
            // Unlike the row setter, this one does not run LimitRowCol.
            set
            {
                if (m_columnComboBoxSelectedIndex != value)
                {
                    m_columnComboBoxSelectedIndex = value;
                    OnPropertyChanged("ColumnComboBoxSelectedIndex");
                }
            }
        }

        private ContentStyle _selectContentStyle = ContentStyle.Normal;
        public ContentStyle SelectContentStyle
        {
            get
            {
                return _selectContentStyle;
            }
            set
            {
                if (_selectContentStyle != value)
                {
                    _selectContentStyle = value;
                    // A style change can disable the current row/column pair, so it is clamped
                    // again.
                    LimitRowCol();
                    OnPropertyChanged("SelectContentStyle");
                }
            }
        }

        private ConentBorder _selectContentBorder = ConentBorder.None;
        public ConentBorder SelectContentBorder
        {
            get
            {
                return _selectContentBorder;
            }
            set
            {
                if (_selectContentBorder != value)
                {
                    _selectContentBorder = value;
                    OnPropertyChanged("SelectContentBorder");
                }
            }
        }

        private bool _isShowPopup = false;
        public bool IsShowPopup
        {
            get
            {
                return _isShowPopup;
            }
            // Also toggles StyleComboBoxTag between HIGHLIGHT_TAG and an empty string so the view
            // can highlight the style combo box.
            set
            {
                if (_isShowPopup != value)
                {
                    _isShowPopup = value;
                    if (value)
                        StyleComboBoxTag = HIGHLIGHT_TAG;
                    else
                        StyleComboBoxTag = string.Empty;
                    OnPropertyChanged("IsShowPopup");
                }
            }
        }

        private string _styleComboBoxTag = string.Empty;
        public string StyleComboBoxTag
        {
            get { return _styleComboBoxTag; }
            set
            {
                if (_styleComboBoxTag != value)
                {
                    _styleComboBoxTag = value;
                    OnPropertyChanged("StyleComboBoxTag");
                }
            }
        }

        /// <summary>
        /// Borders apply to content buttons, so only the style with no content disables them.
        /// </summary>
        public bool CanSetBorder
        {
            get
            {
                if (ContentStyle.NavigationButtonOnly != _selectContentStyle)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Indexed [row, column] by combo index. ResetRowColEnableList replaces the array instead
        /// of editing it, so a binding to RowColEnable needs a fresh notification.
        /// </summary>
        private bool[,] _RowColEnable = new bool[MAX_TAG, MAX_TAG];

        public bool[,] RowColEnable
        {
            get { return _RowColEnable; }
        }

        /// <summary>
        /// Exposed as object for binding; items are inserted in display-name order through
        /// GetInsertIndex.
        /// </summary>
        private ObservableCollection<ContentButtonPreset> _borderPresetList = new ObservableCollection<ContentButtonPreset>();

        public object BorderPresetList
        {
            get { return _borderPresetList; }
        }

        private ObservableCollection<ContentButtonPreset> _navBtnPresetList = new ObservableCollection<ContentButtonPreset>();

        public object NavBtnPresetList
        {
            get { return _navBtnPresetList; }
        }

        public void InitContent()
        {
            InitBorderPresetList();
            InitNavBtnPresetList();
        }

        /// <summary>
        /// Reads ButtonPresetList.xml next to the executable on a worker thread and posts every
        /// list change to the UI thread. Posts at the same priority run in order, so the Clear runs
        /// before the inserts. Nodes are skipped when their name or image path is empty, the file
        /// is missing or the type is not Chapter.
        /// </summary>
        private async void InitBorderPresetList()
        {
            await Task.Run(() =>
            {
                string appPath = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
                string btnPresetList = System.IO.Path.Combine(appPath, "ButtonPresetList.xml");
                if (File.Exists(btnPresetList))
                {
                    System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                    try
                    {
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _borderPresetList.Clear();
                        }));

                        string contnetPath = UtilityFunctionClass.GetAppDataContentPath(true);
                        xmlDoc.Load(btnPresetList);
                        System.Xml.XmlNodeList borderPresets = xmlDoc.GetElementsByTagName("ButtonPreset");
                        foreach (System.Xml.XmlNode borderPresetNode in borderPresets)
                        {
                            var name = borderPresetNode.Attributes.GetNamedItem("Name")?.InnerText;
                            name = GetBorderPrsetBtnDisplayName(name);
                            var filePath = System.IO.Path.Combine(contnetPath, borderPresetNode.Attributes.GetNamedItem("FilePath")?.InnerText);
                            var filePathHL = System.IO.Path.Combine(contnetPath, borderPresetNode.Attributes.GetNamedItem("FilePathHighlight")?.InnerText);
                            // Enum.Parse throws on a missing or unknown Type; like any exception
                            // in this block, that ends the loop silently and keeps the presets
                            // already posted.
                            var type = (ButtonTypes)Enum.Parse(typeof(ButtonTypes), borderPresetNode.Attributes.GetNamedItem("Type")?.InnerText);
                            if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(filePath))
                                continue;
                            if (!File.Exists(filePath))
                                continue;
                            if (type != ButtonTypes.Chapter)
                                continue;

                            ContentButtonPreset preset = new ContentButtonPreset(name, filePath, filePathHL, type);
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                int insertIndex = this.GetInsertIndex(name, _borderPresetList);
                                if (insertIndex < 0)
                                    _borderPresetList.Add(preset);
                                else
                                    _borderPresetList.Insert(insertIndex, preset);
                            }));
                        }
                    }
                    catch (Exception) { }
                }
            });
        }

        /// <summary>
        /// Lists navigation button styles from the files whose path contains "Next.xml" in the 16x9
        /// Button folder. Each preset is built in Task.Run and inserted in name order on the UI
        /// thread; the default style is held back and inserted at index 0 at the end. If the
        /// default file cannot be loaded as a button, the method returns without adding it.
        /// </summary>
        private async void InitNavBtnPresetList()
        {
            string directoryPath = System.IO.Path.Combine(UtilityFunctionClass.GetAppDataContentPath(true), "Content\\DVD\\16x9\\Button");
            if (Directory.Exists(directoryPath))
            {
                _navBtnPresetList.Clear();

                string[] buttonFiles = Directory.GetFiles(directoryPath);
                string defaultButton = string.Empty;
                foreach (string btnFile in buttonFiles)
                {
                    // Matches anywhere in the full path, not just the file name.
                    if (!btnFile.Contains("Next.xml")) continue;

                    if (btnFile.ToLower().Contains(DEFAULT_NAV_BUTTON_FILENAME.ToLower()))
                    {
                        defaultButton = btnFile;
                        continue;
                    }

                    var btn = this.m_dataMgr.GetButtonFromXml(btnFile);
                    if (null == btn)
                        continue;

                    var name = GetButtonStyleName(btnFile);
                    var btnSource = m_dataMgr.GetButtonSource(btn);
                    // Styles whose button has no image source are not listed.
                    if (!string.IsNullOrEmpty(btnSource))
                    {
                        await Task.Run(() =>
                        {
                            ContentButtonPreset preset = new ContentButtonPreset(name, btnSource, string.Empty, ButtonTypes.Navigational);
                            preset.XmlFilePath = btnFile;
                            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                int insertIndex = this.GetInsertIndex(name, _navBtnPresetList);
                                if (insertIndex < 0)
                                    _navBtnPresetList.Add(preset);
                                else
                                    _navBtnPresetList.Insert(insertIndex, preset);
                            }));
                        });
                    }
                }

                if (!string.IsNullOrEmpty(defaultButton))
                {
                    var btn = this.m_dataMgr.GetButtonFromXml(defaultButton);
                    if (null == btn)
                        return;

                    var btnSource = m_dataMgr.GetButtonSource(btn);

                    await Task.Run(() =>
                    {
                        ContentButtonPreset preset = new ContentButtonPreset(DEFAULT_NAV_BUTTON_NAME, btnSource, string.Empty, ButtonTypes.Navigational);
                        preset.XmlFilePath = defaultButton;
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _navBtnPresetList.Insert(0, preset);
                        }));
                    });
                }
            }
        }

        /// <summary>
        /// Maps a preset name to a theme title. Each theme's style file name is normalized by
        /// dropping the extension, " Next" and the listed prefixes and turning underscores into
        /// spaces, then compared ignoring case. Example: "hd_Blue_Sky Next.xml" becomes "Blue Sky",
        /// which matches a preset named "blue sky". Unmatched names come back unchanged.
        /// </summary>
        private string GetBorderPrsetBtnDisplayName(string name)
        {
            if (this.TemplateList == null)
                return name;
            foreach (var theme in this.TemplateList)
            {
                var item = theme as UEDVDThemeItem;
                if (null == item)
                    continue;
                string themeName = System.IO.Path.GetFileNameWithoutExtension(item.ThemeStyleName);
                themeName = themeName.Replace(" Next", "");
                themeName = themeName.Replace("A1_", "");
                themeName = themeName.Replace("c10_", "");
                themeName = themeName.Replace("hd_", "");
                themeName = themeName.Replace("_", " ");
                if (string.Compare(themeName, name, true) == 0)
                    return item.ThemeTitle;
            }
            return name;
        }

        /// <summary>
        /// "Blue Next.xml" becomes "Blue", and that is compared, ignoring case, with each theme's
        /// style file name without extension; the first match's title is returned, otherwise the
        /// stripped file name.
        /// </summary>
        private string GetButtonStyleName(string file)
        {
            string fileName = System.IO.Path.GetFileNameWithoutExtension(file);
            fileName = fileName.Replace(" Next", "");
            if (this.TemplateList == null)
                return fileName;
            foreach (var theme in this.TemplateList)
            {
                var item = theme as UEDVDThemeItem;
                if (null == item)
                    continue;

                string themeName = System.IO.Path.GetFileNameWithoutExtension(item.ThemeStyleName);
                if (null != item && string.Compare(themeName, fileName, true) == 0)
                    return item.ThemeTitle;
            }
            return fileName;
        }

        /// <summary>
        /// Returns the first position whose display name sorts after the new one, or -1 to append;
        /// [Alpha, Gamma] with "Beta" gives 1, and an equal name goes after the existing one.
        /// </summary>
        private int GetInsertIndex(string name, ObservableCollection<ContentButtonPreset> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].DisplayName.CompareTo(name) > 0)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// The combo indices become counts (+1). Both the data manager's template button and
        /// submenu text must exist, otherwise nothing happens. Selection is cleared inside the undo
        /// step, which is always committed.
        /// </summary>
        public void AdjustContentLayout(int rowIndex, int colIndex, ContentStyle style)
        {
            IDSMenuButton btn = null;
            IDSMenuText text = null;
            this.m_dataMgr.GetTempCmdButtonAndSubMenuText(ref btn, ref text);
            if (btn == null || text == null)
                return;
            this.BeginUndo("AdjustContentLayout");
            m_dataMgr.AdjustContentLayout(rowIndex + 1, colIndex + 1, style, btn, text);
            this.ClearSelectIDs(false);
            this.EndUndo(true);
        }

        /// <summary>
        /// Infers the content style, layout and border from the current menu. Content overlays are
        /// counted from titled or overlaid buttons whose Tag equals 32 and from non-photo overlays;
        /// submenu texts and titled buttons are counted as buttons. The border source is the last
        /// one seen in element order.
        /// </summary>
        public void RefreshContentProperty()
        {
            int overlayNumber = 0;
            int buttonNumber = 0;
            string source = string.Empty;
            List<IDSMenuElement> idsElements = new List<IDSMenuElement>();
            m_dataMgr.GetAllElements(idsElements);
            foreach (IDSMenuElement element in idsElements)
            {
                ElementType type = m_dataMgr.GetElementTypeByID(element.ID);
                switch (type)
                {
                    case ElementType.Button:
                        IDSMenuButton button = element as IDSMenuButton;
                        if (button.Tag == 32)
                        {
                            IDSMenuText text = m_dataMgr.GetButtonTitleText(button);
                            if (button.ButtonOverlayCount > 0)
                            {
                                source = m_dataMgr.GetButtonSource(button);
                                if (string.IsNullOrEmpty(source))
                                {
                                    // A button overlay without a source is treated as showing the
                                    // placeholder image.
                                    source = System.IO.Path.Combine(UtilityFunctionClass.GetAppDataContentPath(true), "Content\\DVD\\Mandatory\\PlaceHolder.jpg");
                                }
                                overlayNumber++;
                            }
                            else if (null != text)
                                buttonNumber++;
                        }
                        break;
                    case ElementType.Text:
                        IDSMenuText tempText = element as IDSMenuText;
                        if (tempText.TextType == TextType.ctSUBMENU)
                            buttonNumber++;
                        break;
                    case ElementType.Overlay:
                        IDSMenuOverlay overlay = element as IDSMenuOverlay;
                        // Photo overlays are user media, not content, so they are left out of the
                        // count.
                        if (overlay.OverlayType != OverlayTypes.Photo)
                        {
                            if (!string.IsNullOrEmpty(overlay.Source))
                                source = overlay.Source;
                            overlayNumber++;
                        }
                        break;
                    default:
                        break;
                }
            }
            // Checked in this order: no overlays gives NavigationButtonOnly even with zero
            // buttons; 6 overlays and 0 buttons give ContentOnly; 6 and 6 give Normal; 6 and 1
            // give Albumn.
            if (overlayNumber == 0)
                _selectContentStyle = ContentStyle.NavigationButtonOnly;
            else if (buttonNumber == 0)
                _selectContentStyle = ContentStyle.ContentOnly;
            else if (overlayNumber == buttonNumber)
                _selectContentStyle = ContentStyle.Normal;
            else
                _selectContentStyle = ContentStyle.Albumn;

            int rowNum = 0, columnNum = 0;
            m_dataMgr.GetContentRowColNum(out rowNum, out columnNum);
            // Fields are written directly so that LimitRowCol does not alter the values read from
            // the model.
            m_rowComboBoxSelectedIndex = rowNum - 1;
            m_columnComboBoxSelectedIndex = columnNum - 1;
            this.ResetRowColEnableList();
            if (this.CanSetBorder)
            {
                // Color borders are stored as "moniker::" sources by SetContentBorder, and a match
                // against a preset path overrides any classification with Preset.
                if (source == _contentNoneBorder)
                    _selectContentBorder = ConentBorder.None;
                else if (source.Contains("moniker::"))
                    _selectContentBorder = ConentBorder.Color;
                else
                    _selectContentBorder = ConentBorder.Custom;

                foreach (var item in this._borderPresetList)
                {
                    item.IsSelected = (item.FilePath == source);
                    if (item.IsSelected)
                        _selectContentBorder = ConentBorder.Preset;
                }
            }

            OnPropertyChanged("InitRowColEnable");
            OnPropertyChanged("RowComboBoxSelectedIndex");
            OnPropertyChanged("ColumnComboBoxSelectedIndex");
            OnPropertyChanged("SelectContentStyle");
            OnPropertyChanged("CanSetBorder");
            OnPropertyChanged("SelectContentBorder");
        }

        /// <summary>
        /// Grid for each style, [row index, column index]. For Normal and ContentOnly, one row
        /// allows 2 to 4 columns, two or three rows allow 1 to 4, and four or five rows allow none.
        /// Albumn allows 3 or 4 columns for one or two rows and a single column for three to five.
        /// An unknown style keeps the previous grid.
        /// </summary>
        public void ResetRowColEnableList()
        {
            switch (_selectContentStyle)
            {
                case ContentStyle.NavigationButtonOnly:
                    _RowColEnable = new bool[MAX_TAG, MAX_TAG] {
                        { false, true, true, true, false },
                        { true, true, true, true, false },
                        { true, true, true, true, false },
                        { true, true, false, false, false },
                        { true, true, false, false, false }
                    };
                    break;
                case ContentStyle.Normal:
                case ContentStyle.ContentOnly:
                    _RowColEnable = new bool[MAX_TAG, MAX_TAG] {
                        { false, true, true, true, false },
                        { true, true, true, true, false },
                        { true, true, true, true, false },
                        { false, false, false, false, false },
                        { false, false, false, false, false }
                    };
                    break;
                case ContentStyle.Albumn:
                    _RowColEnable = new bool[MAX_TAG, MAX_TAG] {
                        { false, false, true, true, false },
                        { false, false, true, true, false },
                        { true, false, false, false, false },
                        { true, false, false, false, false },
                        { true, false, false, false, false }
                    };
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Moves a disabled pair to an allowed one in two passes. Normal with row 3 and column 2
        /// first resets the row to 0, and (0, 2) is allowed. Albumn with row 2 and column 2 skips
        /// the first pass, and the second sets column 0, giving the allowed (2, 0). Negative
        /// indices are left alone.
        /// </summary>
        private void LimitRowCol()
        {
            if (this.RowComboBoxSelectedIndex < 0 || this.ColumnComboBoxSelectedIndex < 0)
                return;
            this.ResetRowColEnableList();
            if (!_RowColEnable[RowComboBoxSelectedIndex, ColumnComboBoxSelectedIndex])
            {
                switch (_selectContentStyle)
                {
                    case ContentStyle.Normal:
                    case ContentStyle.ContentOnly:
                        m_rowComboBoxSelectedIndex = 0;
                        break;
                    default:
                        break;
                }
            }
            if (!_RowColEnable[RowComboBoxSelectedIndex, ColumnComboBoxSelectedIndex])
            {
                switch (_selectContentStyle)
                {
                    case ContentStyle.NavigationButtonOnly:
                    case ContentStyle.Normal:
                    case ContentStyle.ContentOnly:
                        if (RowComboBoxSelectedIndex == 0)
                        {
                            m_columnComboBoxSelectedIndex = 1;
                        }
                        else
                        {
                            m_columnComboBoxSelectedIndex = 0;
                        }

                        break;
                    case ContentStyle.Albumn:
                        if (RowComboBoxSelectedIndex == 0 || RowComboBoxSelectedIndex == 1)
                        {
                            m_columnComboBoxSelectedIndex = 2;
                        }
                        else
                        {
                            m_columnComboBoxSelectedIndex = 0;
                        }

                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Returns an empty string when the photo dialog is cancelled.
        /// </summary>
        private string GetCustomPhotoFileName()
        {
            var filter = UtilityFunction.FileTypeOf_GetPhotoFileExtensionForOpenfileDialog(_AppController.GetStringResource("File_Label"));
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = filter;
            dialog.FilterIndex = 0;
            dialog.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);
            dialog.Multiselect = false;
            if (false == dialog.ShowDialog())
                return string.Empty;

            return dialog.FileName;
        }

        /// <summary>
        /// Sets the chapter button border for the normal and highlighted states, outside any undo
        /// step. None needs its bundled image, Color stores the picked color as a "moniker::"
        /// source with the bundled highlight image, and Custom uses one validated photo for both
        /// states. A cancelled dialog, a missing file or any other value returns false.
        /// </summary>
        public bool SetContentBorder(ConentBorder border)
        {
            switch (border)
            {
                case ConentBorder.None:
                    if (!System.IO.File.Exists(_contentNoneBorder))
                        return false;
                    m_dataMgr.SetButtonStyle(_contentNoneBorder, ButtonTypes.Chapter, OverlayHighlight.Normal);
                    m_dataMgr.SetButtonStyle(this._contentNoneBorderHL, ButtonTypes.Chapter, OverlayHighlight.Highlighted);
                    break;
                case ConentBorder.Color:
                    System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
                    if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        uint R = colorDialog.Color.R;
                        uint G = colorDialog.Color.G;
                        uint B = colorDialog.Color.B;
                        // Packs as B<<16 | G<<8 | R: R=255, G=128, B=0 gives 0x0080FF = 33023,
                        // stored as "moniker::33023".
                        uint RGB = (B << 16) + (G << 8) + R;
                        m_dataMgr.SetButtonStyle(@"moniker::" + RGB.ToString(), ButtonTypes.Chapter, OverlayHighlight.Normal);
                        m_dataMgr.SetButtonStyle("%CONTENT%" + @"Buttons\New Template chapter highlight.png", ButtonTypes.Chapter, OverlayHighlight.Highlighted);
                    }
                    else
                    {
                        return false;
                    }
                    break;
                case ConentBorder.Custom:
                    string fileName = this.GetCustomPhotoFileName();
                    if (string.IsNullOrEmpty(fileName) || !System.IO.File.Exists(fileName))
                        return false;

                    if (!m_dataMgr.IsMediaFileValid(fileName))
                    {
                        ShowImportFileTypeInvalidMessage(Path.GetFileName(fileName));
                        return false;
                    }

                    m_dataMgr.SetButtonStyle(fileName, ButtonTypes.Chapter, OverlayHighlight.Normal);
                    m_dataMgr.SetButtonStyle(fileName, ButtonTypes.Chapter, OverlayHighlight.Highlighted);
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The normal image is also used for the highlighted state when the preset has none.
        /// </summary>
        public bool SetContentBorder(ContentButtonPreset preset)
        {
            if (string.IsNullOrEmpty(preset.FilePath))
                return false;
            m_dataMgr.SetButtonStyle(preset.FilePath, ButtonTypes.Chapter, OverlayHighlight.Normal);
            if (!string.IsNullOrEmpty(preset.FilePathHighlight))
                m_dataMgr.SetButtonStyle(preset.FilePathHighlight, ButtonTypes.Chapter, OverlayHighlight.Highlighted);
            else
                m_dataMgr.SetButtonStyle(preset.FilePath, ButtonTypes.Chapter, OverlayHighlight.Highlighted);

            return true;
        }

        /// <summary>
        /// Only the normal state of the given button type is set from the chosen photo.
        /// </summary>
        public bool SetNavBtnStyle(ButtonTypes tyle)
        {
            string fileName = this.GetCustomPhotoFileName();
            if (string.IsNullOrEmpty(fileName) || !System.IO.File.Exists(fileName))
                return false;

            if (!m_dataMgr.IsMediaFileValid(fileName))
            {
                ShowImportFileTypeInvalidMessage(Path.GetFileName(fileName));
                return false;
            }

            m_dataMgr.SetButtonStyle(fileName, tyle, OverlayHighlight.Normal);
            return true;
        }

        /// <summary>
        /// Applies a navigation style from its "Next" XML. The sibling "Home" XML is loaded, and if
        /// that button has no image it is a text button: its title is rendered into a PNG in the
        /// temporary project folder named after the preset, reused if already there, and set as the
        /// title navigation image first.
        /// </summary>
        public bool SetNavBtnStyle(ContentButtonPreset preset)
        {
            string homeBtnXml = preset.XmlFilePath.Replace("Next.xml", "Home.xml");
            var btn = this.m_dataMgr.GetButtonFromXml(homeBtnXml);
            bool bNavBtnHomeIsTextBtn = false;
            if (null != btn)
            {
                var btnSource = this.m_dataMgr.GetButtonSource(btn);
                if (string.IsNullOrEmpty(btnSource))
                {
                    var text = m_dataMgr.GetButtonTitleText(btn);
                    var btnBmp = this.GetBitmapFromText(text);
                    string titleBtnSource = this.m_templateFileManager.GetTempProjectFolderPath() + "\\" + preset.DisplayName + ".png";
                    // An existing file with that name is reused rather than drawn again.
                    if (!File.Exists(titleBtnSource))
                        btnBmp.Save(titleBtnSource);

                    if (!this.m_dataMgr.SetTitleNavButtonStyle(titleBtnSource))
                        return false;
                    bNavBtnHomeIsTextBtn = true;
                }
            }
            return this.m_dataMgr.SetNavButtonStyle(preset.XmlFilePath, bNavBtnHomeIsTextBtn);
        }

        /// <summary>
        /// Builds a System.Drawing font from the text's face, its height as a point size and its
        /// bold, italic and underline bits, unpacks the normal color (low byte R, then G, then B)
        /// and draws the fixed word "Home". Null text returns null.
        /// </summary>
        private System.Drawing.Bitmap GetBitmapFromText(IDSMenuText text)
        {
            if (null == text)
                return null;

            string fontStr = text.Font;
            int fontSize = text.height;
            bool bBold = (text.Style & (uint)FONT_TYPE.FONT_BOLD) != 0;
            bool bItatic = (text.Style & (uint)FONT_TYPE.FONT_ITALIC) != 0;
            bool bUnderline = (text.Style & (uint)FONT_TYPE.FONT_UNDERLINE) != 0;

            FontStyle fontStyle = FontStyle.Regular;
            if (bBold)
                fontStyle = fontStyle | FontStyle.Bold;
            if (bItatic)
                fontStyle = fontStyle | FontStyle.Italic;
            if (bUnderline)
                fontStyle = fontStyle | FontStyle.Underline;

            var font = new System.Drawing.Font(fontStr, fontSize, fontStyle);
            var rgba = text.GetColor(DSProjectData.TextColor.tcNORMAL);

            byte R = (byte)(rgba & 0x000000FF);
            byte G = (byte)((rgba & 0x0000FF00) >> 8);
            byte B = (byte)((rgba & 0x00FF0000) >> 16);

            var color = System.Drawing.Color.FromArgb(R, G, B);
            var srcBmp = TextToBitmap("Home", font, color);
            return srcBmp;
        }

        /// <summary>
        /// Measures on a throwaway 1x1 bitmap, rounds each dimension up by truncating size + 1
        /// (57.3 becomes 58), then draws onto a new bitmap of that size with a transparent fill.
        /// The caller owns the returned bitmap.
        /// </summary>
        private System.Drawing.Bitmap TextToBitmap(string text, System.Drawing.Font font, System.Drawing.Color fontcolor)
        {
            System.Drawing.StringFormat strFmt = new System.Drawing.StringFormat(StringFormatFlags.NoClip);
            System.Drawing.Bitmap bmp;
            System.Drawing.Graphics g;

            bmp = new System.Drawing.Bitmap(1, 1);
            g = Graphics.FromImage(bmp);
            var size = g.MeasureString(text, font, System.Drawing.PointF.Empty, strFmt);
            int width = (int)(size.Width + 1);
            int height = (int)(size.Height + 1);
            var bmpRect = new System.Drawing.Rectangle(0, 0, width, height);
            bmp.Dispose();

            bmp = new System.Drawing.Bitmap(width, height);
            g = System.Drawing.Graphics.FromImage(bmp);
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            g.FillRectangle(System.Drawing.Brushes.Transparent, bmpRect);
            g.DrawString(text, font, new System.Drawing.SolidBrush(fontcolor), bmpRect, strFmt);

            return bmp;
        }
        #endregion


        #region ViewMusicProperty

        /// <summary>
        /// Slider range in dB, -31 to +12.
        /// </summary>
        public double MaxVolume => _maxVolume;

        public double MinVolume => _minVolume;

        private bool _IsMenuBackgroundMusicModified = false;

        public bool IsMenuBackgroundMusicModified
        {
            get
            {
                return this._IsMenuBackgroundMusicModified;
            }
            set
            {
                if (this._IsMenuBackgroundMusicModified != value)
                {
                    this._IsMenuBackgroundMusicModified = value;
                    this.OnPropertyChanged("IsMenuBackgroundMusicModified");
                }
            }
        }

        private bool _isBkgAudioFadeEnabled;

        public bool IsBkgAudioFadeEnabled
        {
            get
            {
                return this._isBkgAudioFadeEnabled;
            }
            set
            {
                if (this._isBkgAudioFadeEnabled != value)
                {
                    this._isBkgAudioFadeEnabled = value;
                    this.OnPropertyChanged("IsBkgAudioFadeEnabled");
                }
            }
        }

        /// <summary>
        /// Music volume in dB, like _backgroundVolume.
        /// </summary>
        private double _backgroundAudioVolume;

        private const double _maxVolume = 12.0;
        private const double _minVolume = -1 * 31;

        /// <summary>
        /// Out-of-range values are ignored, so 13 does nothing while 12.4 is rounded to 12 and
        /// written through an undo step; no change notification is raised here.
        /// </summary>
        public double BackgroundAudioVolume
        {
            get
            {
                return this._backgroundAudioVolume;
            }
            set
            {
                if (DoubleEquals(value, this._backgroundAudioVolume))
                    return;

                if (!this.IsVolumeValid(value))
                    return;

                this._backgroundAudioVolume = System.Convert.ToInt32(value);
                this.SetBackgroundAudioVolume(this._backgroundAudioVolume);
            }
        }

        private bool _backgroundAudioMute;

        public bool BackgroundAudioMute
        {
            get
            {
                return this._backgroundAudioMute;
            }
            set
            {
                if (this._backgroundAudioMute != value)
                {
                    this._backgroundAudioMute = value;
                    this.SetBackgroundAudioMute(value);
                }
            }
        }

        /// <summary>
        /// Both ends are inclusive, so -31 and 12 are valid.
        /// </summary>
        private bool IsVolumeValid(double volume)
        {
            return volume >= this.MinVolume && volume <= this.MaxVolume;
        }

        private bool SetBackgroundAudioMute(bool mute)
        {
            this.BeginUndo("SetMenuBackgroundAudioMute");
            bool bRet = this.m_dataMgr.SetMenuBackgroundAudioMute(mute);
            this.EndUndo(bRet);
            return true;
        }

        /// <summary>
        /// Same rule as SetBackgroundVolume, applied to the music track: MinVolume mutes, anything
        /// else unmutes if needed and stores the linear value.
        /// </summary>
        private bool SetBackgroundAudioVolume(double dbVolume)
        {
            this.BeginUndo("SetBackgroundAudioVolume");
            if (DoubleEquals(dbVolume, this.MinVolume))
            {
                this.EndUndo(this.m_dataMgr.SetMenuBackgroundAudioMute(true));
                return true;
            }

            if (this._backgroundAudioMute)
            {
                this.m_dataMgr.SetMenuBackgroundAudioMute(false);
            }
            bool bRet = this.m_dataMgr.SetMenuBackgroundAudioVolume(this.DBVolumeToNormalVolume(dbVolume));
            this.EndUndo(bRet);
            return true;
        }

        /// <summary>
        /// convert the volume between dB and normal value
        /// </summary>
        private double DBVolumeToNormalVolume(double dbVolume)
        {
            // Inverse of the dB scale used for the sliders: -10 gives 0.1, -31 gives about
            // 0.000794 and 12 gives about 15.85.
            return Math.Pow(10.0, dbVolume / 10.0);
        }

        /// <summary>
        /// 10 times log10 of the value: 0.1 gives -10 and 1.0 gives 0. A stored 0 is shown as 0 dB
        /// instead of minus infinity.
        /// </summary>
        private double NormalVolumeToDBVolume(double normalVolume)
        {
            if (normalVolume == 0.0)
                return 0;
            return 10.0 * (Math.Log(normalVolume) / Math.Log(10.0));
        }

        /// <summary>
        /// Recorded as an undo step under the "ReplaceMenuBackgroundMusic" label and committed only
        /// on success.
        /// </summary>
        public void SetMenuBackgroundAudioFadeEnable(bool enable)
        {
            this.OnPropertyChanged("PauseBackgroundPlayer");
            this.BeginUndo("ReplaceMenuBackgroundMusic");

            bool bRet = this.m_dataMgr.SetMenuBackgroundAudioFadeEnable(enable);
            this.EndUndo(bRet);

        }

        /// <summary>
        /// Re-reads both the music and the video-track audio fields directly and notifies them.
        /// Here the video-track volume comes straight from the stored linear value, whereas
        /// RefreshBackgroundProperty shows MinVolume while it is muted.
        /// </summary>
        public void RefreshAudioProperty()
        {
            this._backgroundAudioMute = this.m_dataMgr.GetMenuBackgroundAudioMute();
            this._backgroundAudioVolume = this._backgroundAudioMute ? this.MinVolume : this.NormalVolumeToDBVolume(this.m_dataMgr.GetMenuBackgroundAudioVolume());
            this._backgroundVolume = this.NormalVolumeToDBVolume(this.m_dataMgr.GetMenuBackgroundVolume());
            this._backgroundMute = this.m_dataMgr.GetMenuBackgroundMute();

            this._isBkgAudioFadeEnabled = this.m_dataMgr.GetMenuBackgroundAduioFadeEanble();
            this._isBkgFadeEnabled = this.m_dataMgr.GetMenuBackgroundFadeInEnable();

            this.OnPropertyChanged("BackgroundAudioVolume");
            this.OnPropertyChanged("BackgroundVolume");
            this.OnPropertyChanged("IsBkgAudioFadeEnabled");
            this.OnPropertyChanged("IsBkgFadeEnabled");
            this.OnPropertyChanged("BackgroundAudioMute");
            this.OnPropertyChanged("BackgroundMute");
        }

        /// <summary>
        /// Asks only when a modified video background plays its own audio; OK or the absence of
        /// that case returns true. No data is changed here: ReplaceBackgroundMusicProcess mutes the
        /// video track.
        /// </summary>
        private bool ReplaceBackgroundMusicDisableBackgroundAudioProcess()
        {
            if (this.IsMenuBackgroundModified == false)
                return true;
            if (!this.m_dataMgr.IsMenuBackgroundVideoType())
                return true;
            if (!this.m_dataMgr.GetIsUseNativeBackgroundAudio())
                return true;
            var result = MessageBoxEx.ShowDialog("", this._AppController.GetStringResource("Prompt_ReplaceMusic_RemoveBackgroundAudio"), this._AppController.GetStringResource("MessageBox_Process"), this._AppController.GetStringResource("MessageBox_Cancel"));
            if (result != MessageBoxResult.OK)
                return false; //user abort process

            return true;
        }

        /// <summary>
        /// Unlike the video path, the default does not cancel, so without an AudioTrimProcesser the
        /// import goes ahead with the TrimParameter defaults for apply type and trim points.
        /// </summary>
        private TrimParameter ReplaceBackgroundMusicTrimProcess(string strAudioFilePath)
        {
            TrimParameter param = new TrimParameter { FilePath = strAudioFilePath };
            if (this.AudioTrimProcesser != null)
                param = this.AudioTrimProcesser(strAudioFilePath);

            return param;
        }

        /// <summary>
        /// Mutes the background video's audio, places the music on the current menu or on all
        /// menus, then unmutes the music track. Any other ApplyType leaves the result false.
        /// </summary>
        private bool ReplaceBackgroundMusicProcess(TrimParameter parameter)
        {
            this.m_dataMgr.SetMenuBackgroundMute(true);

            bool result = false;
            if (parameter.ApplyType == TrimApplyType.ApplyToOne)
                result = this.m_dataMgr.ReplaceMenuBackgroundMusic(parameter.FilePath, parameter.TrimInPointTime, parameter.TrimOutPointTime);
            else if (parameter.ApplyType == TrimApplyType.ApplyToAll)
                result = this.m_dataMgr.ReplaceAllMenuBackgroundMusic(parameter.FilePath, parameter.TrimInPointTime, parameter.TrimOutPointTime);

            this.m_dataMgr.SetMenuBackgroundAudioMute(false);
            return result;
        }

        /// <summary>
        /// Validates and trims before opening the "ReplaceMenuBackgroundMusic" undo step; the step
        /// is committed only when the replace succeeds.
        /// </summary>
        public bool ReplaceBackgroundMusic(string strAudioFilePath)
        {
            if (!File.Exists(strAudioFilePath))
                return false;
            if (!this.m_dataMgr.IsMediaFileValid(strAudioFilePath))
            {
                ShowImportFileTypeInvalidMessage(Path.GetFileName(strAudioFilePath));
                return false;
            }

            var trimParameter = this.ReplaceBackgroundMusicTrimProcess(strAudioFilePath);
            if (trimParameter.CancleImport)
                return false;

            this.BeginUndo("ReplaceMenuBackgroundMusic");

            bool replaceBkgAudioProcess = this.ReplaceBackgroundMusicDisableBackgroundAudioProcess();
            if (!replaceBkgAudioProcess)
            {
                this.EndUndo(false);
                return true;//consider abried process as process succesfully
            }

            var bRet = this.ReplaceBackgroundMusicProcess(trimParameter);
            this.EndUndo(bRet);

            return true;
        }

        /// <summary>
        /// Opens an audio picker in the Music folder; the result of the replace is not used.
        /// </summary>
        public void ReplaceBackgroundMusic()
        {
            this.OnPropertyChanged("PauseBackgroundPlayer");
            var filter = UtilityFunction.FileTypeOf_GetAudioFileExtensionForOpenfileDialog(_AppController.GetStringResource("File_Label"), _AppController.GetStringResource("All_Audio_File_Label"));
            string strAudioFilePath = GetFilePathByOpenFileDialog(filter, Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic));
            bool result = this.ReplaceBackgroundMusic(strAudioFilePath);
        }

        public void RemoveBackgroundMusic()
        {
            this.OnPropertyChanged("PauseBackgroundPlayer");
            this.BeginUndo("RemoveBackgroundMusic");
            bool bRet = this.m_dataMgr.RemoveMenuBackgroundMusic();
            // Background video audio is unmuted again once the music is gone, inside the same undo
            // step.
            this.m_dataMgr.SetMenuBackgroundMute(false);
            this.EndUndo(bRet);
        }

        public void RefreshBackgroundMusicProperty()
        {
            this.RefreshAudioProperty();
            // IsMenuBackgroundMusicModified goes through its setter so the view is notified.
            this.IsMenuBackgroundMusicModified = this.m_dataMgr.IsMenuBackgroundMusicModified();
        }
        #endregion

        #region ViewTextProperty

        /// <summary>
        /// Copied into every preset item by InitText, so it must be set before OnLoaded runs.
        /// </summary>
        public string TextStyleTitle
        {
            get;
            set;
        }

        /// <summary>
        /// Reads TextStylePresetList.xml next to the executable synchronously (File.ReadAllText
        /// throws if it is missing), deserializes it as a list, gives each item the
        /// CurSelectStyleId callback and the title, and keeps only the valid items in a default
        /// collection view.
        /// </summary>
        public void InitText()
        {
            ObservableCollection<TextStyleItem> textStyles = new ObservableCollection<TextStyleItem>();
            InstalledFontCollection installedFonts = new InstalledFontCollection();

            string appPath = System.IO.Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
            string readString = File.ReadAllText(appPath + "\\TextStylePresetList.xml");
            List<TextStyleItem> items = null;

            using (StringReader sr = new StringReader(readString))
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<TextStyleItem>));
                items = serializer.Deserialize(sr) as List<TextStyleItem>;
            }

            foreach (var item in items)
            {
                item.CurrentSelectedStyleIdHandler = new TextStyleItem.SelectedTextStyleIdHandler(CurSelectStyleId);
                item.StyleTitle = TextStyleTitle;
                if (item.IsValid())
                {
                    textStyles.Add(item);
                }
            }

            var t = System.Windows.Data.CollectionViewSource.GetDefaultView(textStyles);
            this.TextStyleList = t;
        }

        /// <summary>
        /// -1 unless exactly one text is selected; IsSelectOneText is only updated by
        /// RefreshTextProperty.
        /// </summary>
        public int CurSelectStyleId()
        {
            if (!IsSelectOneText)
                return -1;
            return SelectTexts.Count == 1 ? SelectTexts[0].SelectedStyleId : -1;
        }

        /// <summary>
        /// Walks the selection from the end, so the most recently added entry that resolves to text
        /// wins: [3, 7, 9] with 9 an overlay and 7 a text gives 7. Titled buttons count through
        /// their title text.
        /// </summary>
        public IDSMenuText GetLastSelectText()
        {
            IDSMenuText text = null;

            for (int i = 0; i < SelectIDs.Count; i++)
            {
                int id = SelectIDs[SelectIDs.Count - i - 1];
                IDSMenuText t = this.GetTextByID(id);
                if (t == null)
                    continue;
                text = t;
                break;
            }
            return text;
        }

        private bool _isSelectOneText = false;
        public bool IsSelectOneText
        {
            get
            {
                return _isSelectOneText;
            }
            set
            {
                if (_isSelectOneText != value)
                {
                    _isSelectOneText = value;
                    OnPropertyChanged("IsSelectOneText");
                }
            }
        }

        private bool _canDelete = false;
        /// <summary>
        /// True when at least one selected text is editable by the data manager, set in
        /// RefreshTextProperty.
        /// </summary>
        public bool CanDelete
        {
            get
            {
                return _canDelete;
            }
            set
            {
                if (_canDelete != value)
                {
                    _canDelete = value;
                    OnPropertyChanged("CanDelete");
                }
            }
        }

        private bool _isSelectMultiText = false;
        public bool IsSelectMultiText
        {
            get
            {
                return _isSelectMultiText;
            }
            set
            {
                if (_isSelectMultiText != value)
                {
                    _isSelectMultiText = value;
                    OnPropertyChanged("IsSelectMultiText");
                }
            }
        }

        /// <summary>
        /// Font size clamp used by AdjustFontSize.
        /// </summary>
        private const int _minTextSize = 8;
        private const int _maxTextSize = 300;

        /// <summary>
        /// Starts at 20 and is both shown for the selection and used for newly added text.
        /// </summary>
        private int _textFontSize = 20;
        public int TextFontSize
        {
            get
            {
                return _textFontSize;
            }
            set
            {
                if (_textFontSize != value)
                {
                    _textFontSize = value;
                    OnPropertyChanged("TextFontSize");
                }
            }
        }

        private bool _leftJustifyButtonChecked = false;
        /// <summary>
        /// The four justify flags mirror the last selected text, and AddTextObject tests them in
        /// the order left, right, center, end, taking the first that is set.
        /// </summary>
        public bool LeftJustifyButtonChecked
        {
            get
            {
                return this._leftJustifyButtonChecked;
            }
            set
            {
                if (_leftJustifyButtonChecked != value)
                {
                    _leftJustifyButtonChecked = value;
                    OnPropertyChanged("LeftJustifyButtonChecked");
                }
            }
        }

        private bool _rightJustifyButtonChecked = false;
        public bool RightJustifyButtonChecked
        {
            get
            {
                return this._rightJustifyButtonChecked;
            }
            set
            {
                if (_rightJustifyButtonChecked != value)
                {
                    _rightJustifyButtonChecked = value;
                    OnPropertyChanged("RightJustifyButtonChecked");
                }
            }
        }

        private bool _centerJustifyButtonChecked = false;
        public bool CenterJustifyButtonChecked
        {
            get
            {
                return this._centerJustifyButtonChecked;
            }
            set
            {
                if (_centerJustifyButtonChecked != value)
                {
                    _centerJustifyButtonChecked = value;
                    OnPropertyChanged("CenterJustifyButtonChecked");
                }
            }
        }

        private bool _endJustifyButtonChecked = false;
        public bool EndJustifyButtonChecked
        {
            get
            {
                return this._endJustifyButtonChecked;
            }
            set
            {
                if (_endJustifyButtonChecked != value)
                {
                    _endJustifyButtonChecked = value;
                    OnPropertyChanged("EndJustifyButtonChecked");
                }
            }
        }

        private bool _textUnderlineChecked = false;
        public bool TextUnderlineChecked
        {
            get
            {
                return this._textUnderlineChecked;
            }
            set
            {
                if (_textUnderlineChecked != value)
                {
                    _textUnderlineChecked = value;
                    OnPropertyChanged("TextUnderlineChecked");
                }
            }
        }

        private bool _textItalicChecked = false;
        public bool TextItalicChecked
        {
            get
            {
                return this._textItalicChecked;
            }
            set
            {
                if (_textItalicChecked != value)
                {
                    _textItalicChecked = value;
                    OnPropertyChanged("TextItalicChecked");
                }
            }
        }

        private bool _textBoldChecked = false;
        public bool TextBoldChecked
        {
            get
            {
                return this._textBoldChecked;
            }
            set
            {
                if (_textBoldChecked != value)
                {
                    _textBoldChecked = value;
                    OnPropertyChanged("TextBoldChecked");
                }
            }
        }

        private Brush _textColor = System.Windows.Media.Brushes.Black;
        /// <summary>
        /// Display brush; the packed value used for new text is kept separately in _textColorRgb.
        /// </summary>
        public Brush TextColor
        {
            get
            {
                return this._textColor;
            }
            set
            {
                if (_textColor != value)
                {
                    _textColor = value;
                    OnPropertyChanged("TextColor");
                }
            }
        }

        /// <summary>
        /// Packed as B&lt;&lt;16 | G&lt;&lt;8 | R; 0 is black. Updated only by RefreshTextProperty.
        /// </summary>
        private uint _textColorRgb = 0;
        private string _textFont = "Arial";
        public string TextFont
        {
            get
            {
                return this._textFont;
            }
            set
            {
                if (_textFont != value)
                {
                    _textFont = value;
                    OnPropertyChanged("TextFont");
                }
            }
        }

        public void SetTextTemplate(TextStyleItem textStyleItem)
        {
            // Applies the preset to every selected text, titled buttons included.
            this.ProjectDataMgr.SetTextTemplate(this.SelectTexts, textStyleItem);
        }

        private bool _isEnterTextEdit = false;
        /// <summary>
        /// Reset to false when the menu mode changes, a template is applied or a text is added.
        /// </summary>
        public bool IsEnterTextEdit
        {
            get
            {
                return this._isEnterTextEdit;
            }
            set
            {
                if (_isEnterTextEdit != value)
                {
                    _isEnterTextEdit = value;
                    OnPropertyChanged("IsEnterTextEdit");
                }
            }
        }

        private ICollectionView _TextStyleList = null;
        public ICollectionView TextStyleList
        {
            get
            {
                return _TextStyleList;
            }
            set
            {
                if (_TemplateList != value)
                {
                    _TextStyleList = value;
                    OnPropertyChanged("TextStyleList");
                }
            }
        }

        #endregion

        /// <summary>
        /// Built anew on each read from the current selection in selection order, with one
        /// data-manager lookup per ID; entries that resolve to no text are left out.
        /// </summary>
        public List<IDSMenuText> SelectTexts
        {
            get
            {
                List<IDSMenuText> texts = new List<IDSMenuText>();
                foreach (int id in this._selectIDs)
                {
                    IDSMenuText text = this.GetTextByID(id);
                    if (null == text)
                        continue;
                    texts.Add(text);
                }
                return texts;
            }
        }

        /// <summary>
        /// Texts resolve to themselves and buttons to their title text, which may be null; other
        /// types give null.
        /// </summary>
        private IDSMenuText GetTextByID(int id)
        {
            if (m_dataMgr.GetElementTypeByID(id) == ElementType.Text)
            {
                return m_dataMgr.GetElementByID(id) as IDSMenuText;
            }
            else if (m_dataMgr.GetElementTypeByID(id) == ElementType.Button)
            {
                IDSMenuButton button = m_dataMgr.GetElementByID(id) as IDSMenuButton;
                if (null == button)
                    return null;
                return m_dataMgr.GetButtonTitleText(button);
            }
            else
                return null;
        }

        /// <summary>
        /// Sets the single/multi text flags and loads the formatting controls from the last
        /// selected text, then enables delete if any selected text is editable. With no text
        /// selected, the controls keep their previous values.
        /// </summary>
        public void RefreshTextProperty()
        {
            IsSelectOneText = SelectTexts.Count == 1;
            IsSelectMultiText = SelectTexts.Count > 1;

            IDSMenuText text = this.GetLastSelectText();

            if (null != text)
            {
                TextFontSize = text.height;
                TextBoldChecked = (text.Style & (uint)(FONT_TYPE.FONT_BOLD)) != 0;
                TextItalicChecked = (text.Style & (uint)(FONT_TYPE.FONT_ITALIC)) != 0;
                TextUnderlineChecked = (text.Style & (uint)(FONT_TYPE.FONT_UNDERLINE)) != 0;
                LeftJustifyButtonChecked = (text.Justify == (uint)(TextJustifyFlags.tjLeft));
                RightJustifyButtonChecked = (text.Justify == (uint)(TextJustifyFlags.tjRight));
                CenterJustifyButtonChecked = (text.Justify == (uint)(TextJustifyFlags.tjCenter));
                // The "end" justify button corresponds to the gutter flag.
                EndJustifyButtonChecked = (text.Justify == (uint)(TextJustifyFlags.tjGutter));
                Brush color = new SolidColorBrush(RGB2Color(text.GetColor(DSProjectData.TextColor.tcNORMAL)));
                TextColor = color;
                _textColorRgb = text.GetColor(DSProjectData.TextColor.tcNORMAL);
                TextFont = text.Font;
            }
            CanDelete = false;
            foreach (IDSMenuText t in SelectTexts)
            {
                if (m_dataMgr.IsTextEditable(t))
                {
                    CanDelete = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Same packing as the color border: R=0x12, G=0x34, B=0x56 gives 0x563412.
        /// </summary>
        private uint Color2RGB(System.Windows.Media.Color color)
        {
            uint R = (uint)color.R;
            uint G = (uint)color.G;
            uint B = (uint)color.B;
            uint RGB = (B << 16) + (G << 8) + R;
            return RGB;
        }

        /// <summary>
        /// Inverse of Color2RGB; the top byte is ignored, so alpha is always opaque.
        /// </summary>
        private Color RGB2Color(uint rgb)
        {
            byte R = (byte)(rgb & 0x000000FF);
            byte G = (byte)((rgb & 0x0000FF00) >> 8);
            byte B = (byte)((rgb & 0x00FF0000) >> 16);
            return Color.FromRgb(R, G, B);
        }

        public void DeleteTextObject()
        {
            // Deletes the selected texts outside any undo step.
            this.m_dataMgr.DeleteText(this.SelectTexts);
        }

        /// <summary>
        /// Adds text using the panel's current formatting: one color for the normal, mouse-over and
        /// pushed states, size, font, the first set justify flag and the style bits. The new text
        /// has no preset (-1) and becomes the only selection, all within one "AddTextObject" undo
        /// step.
        /// </summary>
        public void AddTextObject(string sText)
        {
            this.IsEnterTextEdit = false;
            this.BeginUndo("AddTextObject");
            var text = this.ProjectDataMgr.AddText(sText);
            text.SetColor(DSProjectData.TextColor.tcNORMAL, _textColorRgb);
            text.SetColor(DSProjectData.TextColor.tcMOUSEOVER, _textColorRgb);
            text.SetColor(DSProjectData.TextColor.tcPUSHED, _textColorRgb);
            text.height = TextFontSize;
            text.Font = TextFont;
            if (LeftJustifyButtonChecked)
                text.Justify = (uint)(TextJustifyFlags.tjLeft);
            else if (RightJustifyButtonChecked)
                text.Justify = (uint)(TextJustifyFlags.tjRight);
            else if (CenterJustifyButtonChecked)
                text.Justify = (uint)(TextJustifyFlags.tjCenter);
            else if (EndJustifyButtonChecked)
                text.Justify = (uint)(TextJustifyFlags.tjGutter);

            if (TextBoldChecked)
                text.Style |= (uint)(FONT_TYPE.FONT_BOLD);
            if (TextItalicChecked)
                text.Style |= (uint)(FONT_TYPE.FONT_ITALIC);
            if (TextUnderlineChecked)
                text.Style |= (uint)(FONT_TYPE.FONT_UNDERLINE);
            text.SelectedStyleId = -1;
            bool ok = (text != null);
            if (ok)
            {
                ClearSelectIDs(false, false);
                SelectElement(text.ID);
            }
            this.EndUndo(ok);
        }

        public void ChangeTextColor(uint rgb)
        {
            this.ProjectDataMgr.SetTextColor(this.SelectTexts, rgb);
        }

        /// <summary>
        /// An empty string deletes the text instead of storing an empty string; either way it is
        /// one committed "SetTextString" undo step.
        /// </summary>
        public void SetTextString(IDSMenuText text, string sText)
        {
            if (null == text)
                return;

            this.BeginUndo("SetTextString");

            if (sText == "")
            {
                this.m_dataMgr.DeleteText(new List<IDSMenuText> { text });
            }
            else
            {
                this.m_dataMgr.SetTextString(text, sText);
            }

            this.EndUndo(true);
        }

        /// <summary>
        /// Unlike RemoveSelectID, this does not recompute the panel; only the optional canvas
        /// redraw happens.
        /// </summary>
        public void UnSelectElement(int id, bool bRefresh = false)
        {
            if (_selectIDs.Contains(id))
                _selectIDs.Remove(id);
            if (bRefresh)
                OnPropertyChanged("RefreshCanvas");
        }

        public void SetTextFont(string strTextFont)
        {
            this.ProjectDataMgr.SetTextFont(this.SelectTexts, strTextFont);
        }

        /// <summary>
        /// The property is set twice, raw and then clamped, so the view ends on the clamped value:
        /// 500 becomes 300 and 4 becomes 8 before it is applied to the selected texts.
        /// </summary>
        public void SetTextFontSize(int textFontSize)
        {
            TextFontSize = textFontSize;

            TextFontSize = AdjustFontSize(TextFontSize);
            this.ProjectDataMgr.SetTextFontSize(this.SelectTexts, (uint)TextFontSize);
        }

        private int AdjustFontSize(int fontSize)
        {
            if (fontSize > _maxTextSize)
            {
                fontSize = _maxTextSize;
            }

            if (fontSize < _minTextSize)
            {
                fontSize = _minTextSize;
            }
            return fontSize;
        }

        public void SetTextBold(bool value)
        {
            // Clearing uses its own flag rather than a mask; italic and underline below follow the
            // same pattern.
            this.ProjectDataMgr.SetTextStyle(this.SelectTexts, value ? (uint)(FONT_TYPE.FONT_BOLD) : (uint)(FONT_TYPE.FONT_UNBOLD));
        }

        public void SetTextItalic(bool value)
        {
            this.ProjectDataMgr.SetTextStyle(this.SelectTexts, value ? (uint)(FONT_TYPE.FONT_ITALIC) : (uint)(FONT_TYPE.FONT_UNITIALIC));
        }

        public void SetTextUnderLine(bool value)
        {
            this.ProjectDataMgr.SetTextStyle(this.SelectTexts, value ? (uint)(FONT_TYPE.FONT_UNDERLINE) : (uint)(FONT_TYPE.FONT_UNUNDERLINE));
        }

        public void SetTextJustify(TextJustifyFlags flag)
        {
            // Applies the justification to every selected text, titled buttons included.
            this.ProjectDataMgr.SetTextJustify(this.SelectTexts, flag);
        }
    }
}
