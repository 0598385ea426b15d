/*
 * Binds a destination user control to a target-drive model and answers the model's requests for a
 * folder, a save path or an overwrite decision by showing dialogs on the control's dispatcher.
 * Initialize must run before use: it resolves the error handler and export task manager and wires
 * model, control, parent export model and task-manager events. Shutdown detaches the parent export
 * model, target-drive model, folder button and task-manager handlers. When the export tab changes,
 * the file name and directory are swapped between the selected task's values and the values
 * stashed in _lastFileName and _lastCurrentDirectory. The value converters map export enums to
 * checked states, display names and a formatted size. FileAlreadyExistEventArgs carries the user's
 * overwrite or cancel answer back to whoever raised it.
 */
using System;
using System.IO;
using System.Globalization;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Data;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;
using Braveren.AppFramework;
using System.Xml.Serialization;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector;
using Braveren.AppFramework.WPF.Shell;
using Braveren.LocalizationTools;
using System.Windows.Forms;


namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    /// <summary>
    /// View for the target drive
    /// </summary>
    public class DestinationView : Braveren.AppFramework.WPF.View, IViewEnableState
    {

        /// <summary>
        /// Resolved in Initialize. Every dialog handler reports its warnings through it, so none of
        /// them can run correctly before Initialize.
        /// </summary>
        private IErrorHandler _errorHandler = null;
        public const string ViewId = "DestinationView";

        /// <summary>
        /// Gets the name of the view
        /// </summary>
        public override string ViewName
        {
            get { return ViewId; }
        }

        /// <summary>
        /// Created in the constructor so that it exists before Initialize subscribes to its buttons
        /// and makes this view its DataContext.
        /// </summary>
        private DestinationControl      _userControl;
        public override FrameworkElement UIElement
        {
            get { return _userControl; }
        }

        /// <summary>
        /// Set in Initialize and used there without a null check; the selected task is read from it
        /// when the export tab changes.
        /// </summary>
        private IExportTaskManager      _exportManager;

        #region Bindable properties

        private bool _isViewEnabled = true;
        public bool IsViewEnabled
        {
            get
            {
                return _isViewEnabled;
            }
            set
            {
                // Raises PropertyChanged only on a real change, so writing the same value again
                // causes no binding refresh.
                if (value != _isViewEnabled)
                {
                    _isViewEnabled = value;
                    OnPropertyChanged("IsViewEnabled");
                }
            }
        }

        /// <summary>
        /// Specifies the current directory
        /// </summary>
        public string CurrentDirectory
        {
            // Pass-through with no local copy. Bindings still refresh because the model's
            // PropertyChanged is re-raised under the same name by
            // OnTargetDriveModelPropertyChanged.
            get { return TargetDriveModel.CurrentDirectory; }
            set { TargetDriveModel.CurrentDirectory = value; }
        }

        public ITargetDriveModel TargetDriveModel
        {
            // Yields null when Model is not an ITargetDriveModel. Every pass-through property
            // would then throw a NullReferenceException, so the view needs a target-drive model.
            get { return Model as ITargetDriveModel; }
        }

        /// <summary>
        /// Unlike the pass-through properties, the file name is kept locally and pushed to the
        /// model. The getter returns this copy, so a file name changed only inside the model is not
        /// reflected here.
        /// </summary>
        private string _fileName = string.Empty;
        /// <summary>
        /// Specifies the name of the file to create
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    // The model is updated before PropertyChanged is raised, so listeners reacting
                    // to the notification already see the new name in the model.
                    TargetDriveModel.FileName = value;
                    OnPropertyChanged("FileName");
                }
            }
        }

        public MyDVDExportMode MyDVDExportTo
        {
            get { return TargetDriveModel.MyDVDExportTo; }
            set { TargetDriveModel.MyDVDExportTo = value; }
        }

        public MyDVDExportType MyDVDType
        {
            get { return TargetDriveModel.MyDVDType; }
            set { TargetDriveModel.MyDVDType = value; }
        }

        /// <summary>
        /// Specifies if the folder selection button should be visible
        /// </summary>
        public bool FolderBtnVisibility
        {
            get { return TargetDriveModel.FolderBtnVisibility; }
        }

        public bool OpenProjectVisibility
        {
            get { return TargetDriveModel.OpenProjectVisibility; }
        }

        public bool IsLastEditedProjectButtonEnabled
        {
            get { return TargetDriveModel.IsLastEditedProjectButtonEnabled; }
        }

        public bool InitMyDVDExport
        {
            get { return TargetDriveModel.InitMyDVDExport; }
        }

        public string MyDVDProjectName
        {
            get { return TargetDriveModel.MyDVDProjectName; }
            set { TargetDriveModel.MyDVDProjectName = value; }
        }

        public bool TypeSettingVisibility
        {
            get { return TargetDriveModel.TypeSettingVisibility; }
        }

        #endregion

        /// <summary>
        /// Public constructor
        /// </summary>	
        public DestinationView()
        {
            _userControl = new DestinationControl();
        }

        /// <summary>
        /// Initializes the current view
        /// </summary>
        /// <param name="info">MVC info</param>
        public override void Initialize(MVCInfo info)
        {
            // Fails fast, because the dialog handlers below call _errorHandler without checking
            // it.
            _errorHandler = PublicInterface.Get<IErrorHandler>();

            if (null == _errorHandler)
            {
                throw new InvalidOperationException("IErrorHandler implementation is not found");
            }

            // The model raises these events when it needs a user decision. Each handler blocks on
            // the UI dispatcher and writes the answer into the event args.
            TargetDriveModel.QuaryFolder              += OnTargetDriveModelQuaryFolder;
            TargetDriveModel.QuarySaveDialog          += OnTargetDriveModelQuarySaveDialog;
            TargetDriveModel.FileAlreadyExist         += OnTargetDriveModelFileAlreadyExist;

            TargetDriveModel.PropertyChanged          += OnTargetDriveModelPropertyChanged;

            _userControl.FolderBtn.Click              += OnFolderBtnClick;
            _userControl.DVDButton.Click              += OnDVDTypeButtonClick;
            _userControl.AVCHDButton.Click            += OnDVDTypeButtonClick;
            _userControl.BluRayButton.Click           += OnDVDTypeButtonClick;
            _userControl.OpenExistingMyDVDProject.Click += OnOpenProjectButtonClick;
            // Makes this view the binding source, so XAML paths resolve against the bindable
            // properties above.
            _userControl.DataContext                  = this;


            // When the parent is not an ExportModel, tab switching and document-change handling
            // are never wired, and FileName keeps its empty initial value.
            ExportModel exportModel                   = Model.ParentModel as ExportModel;
            if (exportModel != null)
            {
                exportModel.PropertyChanging          += OnExportModelPropertyChanging;
                exportModel.PropertyChanged           += OnExportModelPropertyChanged;
                // The initial file name shown is the export model's project name.
                FileName                              = exportModel.ProjectName;
            }

            _exportManager                            = PublicInterface.Get<IExportTaskManager>();
            _exportManager.TaskChanged                += OnTaskChanged;

            // The base initialization runs only after all subscriptions are in place.
            base.Initialize(info);
        }

        /// <summary>
        /// Shuts down the current view (calls drop)
        /// </summary>
        public override void Shutdown()
        {
            // Both export model handlers are removed here.
            ExportModel exportModel = Model.ParentModel as ExportModel;
            if (exportModel != null)
            {
                exportModel.PropertyChanging          -= OnExportModelPropertyChanging;
                exportModel.PropertyChanged           -= OnExportModelPropertyChanged;
            }

            TargetDriveModel.QuaryFolder              -= OnTargetDriveModelQuaryFolder;
            TargetDriveModel.QuarySaveDialog          -= OnTargetDriveModelQuarySaveDialog;
            TargetDriveModel.FileAlreadyExist         -= OnTargetDriveModelFileAlreadyExist;

            TargetDriveModel.PropertyChanged          -= OnTargetDriveModelPropertyChanged;

            _userControl.FolderBtn.Click              -= OnFolderBtnClick;

            _exportManager.TaskChanged                -= OnTaskChanged;

            base.Shutdown();
        }

        public void OnExportModelPropertyChanging(System.Object sender,
                                                  System.ComponentModel.PropertyChangingEventArgs e)
        {
            // Only a pending change of the export tab index matters here; all other property names
            // are ignored.
            if (e.PropertyName == "ExportTabSelectIndex")
            {
                // Moves focus away from the file name box before anything is saved or replaced. If
                // its binding updates on lost focus, the typed text then reaches FileName first.
                _userControl.FileNameMoveFocus();

                ExportModel exportModel             = Model.ParentModel as ExportModel;
                if (exportModel != null)
                {
                    // If the index reads 0, the current name and directory are stashed and
                    // replaced by the selected task's. If it reads 1, the stashed values are
                    // restored.
                    if (exportModel.ExportTabSelectIndex == 0)
                    {
                        _lastFileName               = FileName;
                        _lastCurrentDirectory       = CurrentDirectory;
                        // With no selected task, only the stash happens and the displayed name and
                        // directory stay as they were.
                        IExportTask task            = _exportManager.GetSelectedTask();
                        if (task != null)
                        {
                            FileName                = task.FileName;
                            CurrentDirectory        = task.Destination;
                        }
                    }
                    else if (exportModel.ExportTabSelectIndex == 1)
                    {
                        // Falls back to the project name when nothing was stashed. For example, an
                        // empty _lastFileName with project "Holiday" restores "Holiday".
                        FileName                    = string.IsNullOrEmpty(_lastFileName) ?
                                                      exportModel.ProjectName : _lastFileName;
                        // _lastCurrentDirectory starts empty, so restoring before any stash sets
                        // an empty directory.
                        CurrentDirectory            = _lastCurrentDirectory;
                    }
                }
            }
        }

        public void OnExportModelPropertyChanged(System.Object sender,
                                                 System.ComponentModel.PropertyChangedEventArgs e)
        {
            // On this notification, both the displayed name and the stash are reset to the project
            // name, so a later restore shows the new project's name rather than the old one.
            if (e.PropertyName == "DocumentIdChanged")
            {
                ExportModel exportModel       = Model.ParentModel as ExportModel;
                if (exportModel != null)
                {
                    _lastFileName = FileName  = exportModel.ProjectName;
                }
            }
        }

        public void OnTaskChanged(System.Object sender, ExportTaskChangedEventArgs e)
        {
            // Only a Selected change whose ChangedProperty is "Selected" copies the task's file
            // name and destination into the view. Every other change type returns without effect.
            switch (e.ChangedType)
            {
            case ExportTaskChangedEventArgs.ChangeType.Selected:
                if (e.ChangedProperty == "Selected")
                {
                    FileName            = e.ChangedTask.FileName;
                    CurrentDirectory    = e.ChangedTask.Destination;
                }
                break;
            default:
                return;
            }
        }

        /// <summary>
        /// Handles the click event of the Folder selection button
        /// </summary>
        /// <param name="sender">The object that has sent the event</param>
        /// <param name="args">The arguments</param>
        private void OnFolderBtnClick(object sender, RoutedEventArgs args)
        {
            // The parent is assumed to be an IExportModel that can find an
            // ExportTypeSelectorModel; neither cast result is null-checked before use.
            IExportModel exportModel = Model.ParentModel as IExportModel;
            IExportTypeSelectorModel exportTypeSelectorModel
                = exportModel.FindModel(typeof(ExportTypeSelectorModel), false) as IExportTypeSelectorModel;

            // A file target opens a save dialog limited to the transformer's extension. Any other
            // target opens a shell folder browser.
            if (exportTypeSelectorModel.TargetType == ExporterDefines.FileTargetGuid)
            {
                ITransformerService transformerSrv = PublicInterface.Get<ITransformerService>();
                string extension = string.Empty;
                // QueryExtension fills the extension through the ref argument, and no dialog is
                // shown when it returns false. For example, ".mp4" gives the filter
                // "(*.mp4)|*.mp4".
                if (transformerSrv.QueryExtension(ref extension))
                {
                    SaveFileDialog fileDialog  = new System.Windows.Forms.SaveFileDialog();
                    fileDialog.Filter          = "(*" + extension + ")|*" + extension;
                    fileDialog.InitialDirectory = this.CurrentDirectory;
                    fileDialog.FileName        = FileName;
                    // The dialog itself never asks about replacing an existing file.
                    fileDialog.OverwritePrompt = false;
                    if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        try
                        {
                            // Splits the chosen path. For example, "C:\Out\clip.mp4" sets
                            // CurrentDirectory to "C:\Out" and FileName to "clip". An IOException
                            // is swallowed; if it comes from the second call, the directory has
                            // already changed.
                            this.CurrentDirectory = Path.GetDirectoryName(fileDialog.FileName);
                            this.FileName = Path.GetFileNameWithoutExtension(fileDialog.FileName);
                        }
                        catch (IOException) { }
                    }
                }
            }
            else
            {
                ShellFolderSelectDialog dlg = new ShellFolderSelectDialog();
                dlg.DetailsFlags            = ShellFolderSelectDialog.BrowseInfoFlag.NewDialogStyle
                                            | ShellFolderSelectDialog.BrowseInfoFlag.ReturnFileSystemDirs
                                            | ShellFolderSelectDialog.BrowseInfoFlag.ValidateSelection
                                            | ShellFolderSelectDialog.BrowseInfoFlag.BrowseForComputer;
                // The current directory is preselected only once the dialog window exists, because
                // SetSelection needs that window's handle.
                dlg.OnInitialized          += delegate(ShellFolderSelectDialog o,
                                                       ShellFolderSelectDialog.InitializedEventArgs e) { 
                                                      dlg.SetSelection(e.hwnd, CurrentDirectory); };

                // The dialog is owned by the control's window when the control is hosted in one;
                // otherwise it opens without an owner.
                Window owner               = Window.GetWindow(_userControl);
                if (owner != null)
                {
                    dlg.HwndOwner = (new WindowInteropHelper(owner)).Handle;
                }
                bool? result               = dlg.ShowDialog();

                // Only an accepted path that exists as a directory is applied. Cancelling leaves
                // CurrentDirectory unchanged.
                if (result == true && Directory.Exists(dlg.Path))
                {
                    CurrentDirectory      = dlg.Path;
                }
            }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the target drive model
        /// </summary>
        /// <param name="sender">The object that has sent the event</param>
        /// <param name="e">The arguments</param>
        private void OnTargetDriveModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raises the model's property name on the view. Each pass-through property with the
            // same name therefore refreshes its bindings.
            OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Handles the FileAlreadyExist
        /// </summary>
        /// <param name="sender">The object that has sent the event</param>
        /// <param name="args">The arguments</param>
        private void OnTargetDriveModelFileAlreadyExist(object sender, FileAlreadyExistEventArgs args)
        {
            // Dispatcher.Invoke is synchronous: the raising thread waits until the user answers,
            // so the args are filled in when the handler returns, even when the event comes from a
            // background thread.
            _userControl.Dispatcher.Invoke(new ThreadStart(
            delegate
            {
                // The message box offers Yes, No and Cancel, with No as the default response.
                ErrorModalResponse response = _errorHandler.ReportModalError(
                    Window.GetWindow(_userControl),
                    "Export",
                    string.Format(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.TargetDrive/FileExists"), args.FileName),
                    LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning"),
                    ErrorModalOptions.MBYesNoCancel,
                    ErrorModalResponse.No);
                
                // Yes sets Overwrite; Cancel sets IsClosed; No clears Overwrite and leaves
                // IsClosed false. Both fields are always assigned here, replacing the args'
                // defaults.
                args.Overwrite	= (response == ErrorModalResponse.Yes);
                args.IsClosed	= (response == ErrorModalResponse.Cancel);

            }),
            DispatcherPriority.Normal);

        }

        /// <summary>
        /// Handles the QuaryFolder event
        /// </summary>
        /// <param name="sender">The object that has sent the event</param>
        /// <param name="args">The arguments</param>
        private void OnTargetDriveModelQuaryFolder(object sender, QueryFolderEventArgs args)
        {
            // args.Folder works both ways: it holds the starting folder on entry and the chosen
            // folder, or null, on return.
            _userControl.Dispatcher.Invoke(new ThreadStart(
            delegate
            {
                System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog();
                folderBrowserDialog.SelectedPath = args.Folder;
                folderBrowserDialog.Description  = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.TargetDrive/FolderDialogDescription");

                // The loop shows the browser again only when the user declines to reuse an
                // existing export subfolder.
                bool needToChoice = false;
                do
                {
                    needToChoice = false;

                    if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        string selectPath = folderBrowserDialog.SelectedPath;

                        // A drive that is neither fixed nor network triggers a warning and ends
                        // the loop without assigning args.Folder, so it keeps the folder passed
                        // in.
                        if (!IsPathValid(selectPath))
                        {
                            _errorHandler.ReportModalError(
                                Window.GetWindow(_userControl),
                                "Export",
                                LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.TargetDrive/FolderDialogWarningHardDrive"),
                                LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning"));
                        }
                        else
                        {
                            //      Prompt the export directory collision only when all file name conventions is the project name
                            //      If file name is definied as other filed(i.e., Date, Other Movie...), there is no reason that
                            //      we prompt a message to user that export directory is collision.
                            IExportModel exportModel = Model.ParentModel as IExportModel;
                            if (exportModel != null)
                            {
                                string exportDirectory = exportModel.ExportDirectory;
                                if (!string.IsNullOrEmpty(exportDirectory))
                                {
                                    // The export subfolder is appended to the selection. For
                                    // example, "D:\Videos" plus "Trip" checks "D:\Videos\Trip";
                                    // Yes accepts it, while No or Cancel shows the browser again.
                                    selectPath = System.IO.Path.Combine(selectPath, exportDirectory);
                                    if (System.IO.Directory.Exists(selectPath))
                                    {
                                        ErrorModalResponse response = _errorHandler.ReportModalError(
                                            Window.GetWindow(_userControl),
                                            "Export",
                                            string.Format(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.TargetDrive/FileExists"), selectPath),
                                            LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning"),
                                            ErrorModalOptions.MBYesNoCancel,
                                            ErrorModalResponse.No);

                                        if (response != ErrorModalResponse.Yes)
                                        {
                                            needToChoice = true;
                                        }
                                    }
                                }
                            }

                            // Without an export model or export directory, the raw selection is
                            // returned. Otherwise the combined path is returned, even when the
                            // user declined and the dialog shows again.
                            args.Folder = selectPath;
                        }
                    }
                    else
                    {
                        // Set the return value to null
                        args.Folder = null;
                    }
                }
                while (needToChoice);
            }),
            DispatcherPriority.Normal);
        }

        /// <summary>
        /// Handles the QuarySaveDialog event
        /// </summary>
        /// <param name="sender">The object that has sent the event</param>
        /// <param name="args">The arguments</param>
        private void OnTargetDriveModelQuarySaveDialog(object sender, SaveDialogEventArgs args)
        {
            // Same synchronous pattern. args.Success is set only on an accepted path, so
            // cancelling leaves Success and FileName untouched.
            _userControl.Dispatcher.Invoke(new ThreadStart(
            delegate
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog
                    = new System.Windows.Forms.SaveFileDialog();

                saveFileDialog.Filter               = args.Filter;
                saveFileDialog.InitialDirectory		= args.DefaultFolder;

                bool needToChoice = false;
                do
                {
                    needToChoice            = false;

                    DialogResult result     = saveFileDialog.ShowDialog();
                    if (result == DialogResult.OK)
                    {
                        string fileName = saveFileDialog.FileName;

                        // The assignment inside the condition sets needToChoice: a UNC path shows
                        // a warning and reopens the dialog, and any other path ends the loop.
                        if (needToChoice = FileUtil.IsUncPath(fileName))
                        {
                            _errorHandler.ReportModalError(
                                Window.GetWindow(_userControl),
                                "Export",
                                LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export.TargetDrive/FileDialogWarningNetworkPath"),
                                LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Export/Warning"));
                        }
                        else
                        {
                            args.Success = true;
                            args.FileName = fileName;
                            // Only the file name part of the chosen path, without its directory,
                            // is stored in JalreVia.exportAccess.ExportFileName.
                            JalreVia.exportAccess.ExportFileName = Path.GetFileName(fileName);
                        }
                    }
                }
                while (needToChoice);
            }),
            DispatcherPriority.Normal);
        }

        /// Checks if the target path is valid
        /// <returns>The return value</returns>
        private bool IsPathValid(string path)
        {
            // Only fixed and network drives pass. Any exception also yields false; for example, a
            // relative path has an empty root, and DriveInfo rejects the empty string.
            bool ret = true;

            try
            {
                string root = System.IO.Path.GetPathRoot(path);

                DriveType driveType = new DriveInfo(root).DriveType;
                if (driveType != DriveType.Fixed &&
                    driveType != DriveType.Network)
                    ret = false;
            }
            catch
            {
                // can't get the path for darive type
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Specifies the last file name
        /// </summary>
        private string _lastFileName = string.Empty;

        /// <summary>
        /// Specifies the last current direcotry
        /// </summary>
        private string _lastCurrentDirectory = string.Empty;
        
        /// <summary>
        /// Appends " 1", " 2" and so on until no file with that name exists in CurrentDirectory.
        /// For example, if "clip" and "clip 1" exist, the result is "clip 2". The name is tested
        /// exactly as given, with no extension added.
        /// </summary>
        private string GetNewFileName(string name)
        {
            // Joined by plain concatenation with a backslash rather than Path.Combine.
            string folder = CurrentDirectory+"\\";
            int nCounter = 1;
            string strFileName = name;
            while(File.Exists(folder+strFileName))
            {
                strFileName = name + string.Format(" {0}", nCounter);                
                ++nCounter;

            }
            return strFileName;
        }

        public void OnOpenProjectButtonClick(System.Object sender, RoutedEventArgs args)
        {
            System.Windows.Forms.OpenFileDialog dialog	= new System.Windows.Forms.OpenFileDialog();
            dialog.Filter								= "MyDVD Projects (*.mydvd)|*.mydvd";
            string initialDirectory						= CurrentDirectory;
            // Falls back to the model's default project folder when the current directory does not
            // exist.
            if (!Directory.Exists(initialDirectory))
            {
                initialDirectory						= TargetDriveModel.GetDefaultMyDVDFolder();
            }
            dialog.InitialDirectory						= initialDirectory;

            DialogResult result                         = dialog.ShowDialog();
            if (result == DialogResult.OK)
            {
                // The project is loaded before the directory and project name are updated from the
                // chosen path.
                TargetDriveModel.LoadMyDVDProject(dialog.FileName);
                CurrentDirectory                        = System.IO.Path.GetDirectoryName(dialog.FileName);
                MyDVDProjectName                        = System.IO.Path.GetFileNameWithoutExtension(dialog.FileName);
            }
        }

        public void OnDVDTypeButtonClick(object sender, RoutedEventArgs args)
        {
            System.Windows.Controls.Button button   = sender as System.Windows.Controls.Button;
            if (button != null)
            {
                // Each type button's Tag must hold a boxed MyDVDExportType; any other Tag makes
                // the unboxing cast throw.
                MyDVDType                           = (MyDVDExportType) button.Tag;
            }
        }
    }

    /// <summary>
    /// Specifies the Destination user control
    /// </summary>
    public partial class DestinationControl : System.Windows.Controls.UserControl
    {
        public DestinationControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pressing Return moves focus to the next element below, like Tab. The sender must be a
        /// FrameworkElement, or the cast yields null and the call throws.
        /// </summary>
        private void OnPreviewKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (System.Windows.Input.Key.Return == e.Key)
            {
                (sender as FrameworkElement).MoveFocus(
                    new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Down));
            }
        }

        /// <summary>
        /// File name textbox move to focus.
        /// </summary>
        public void FileNameMoveFocus()
        {
            // Moving focus off the file name box is used by the view before a tab change stashes
            // or replaces FileName.
            FileNameTextBox.MoveFocus(
                new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Down));
        }
    }

    /// <summary>
    /// Checks a radio button when the bound mode equals the ConverterParameter. ConvertBack returns
    /// Binding.DoNothing for an unchecked button, so only the checked button writes its mode back.
    /// </summary>
    public class ExportModeCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MyDVDExportMode valueMode   = (MyDVDExportMode)value;
            MyDVDExportMode paramMode   = (MyDVDExportMode)parameter;

            if (valueMode == paramMode)
                return true;

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is bool) || !(bool)value)
                return System.Windows.Data.Binding.DoNothing;
            return (MyDVDExportMode)parameter;
        }
    }

    /// <summary>
    /// Returns the int 1 or 0 rather than a bool. ConvertBack returns the parameter whatever the
    /// incoming value, so any write-back selects this button's type.
    /// </summary>
    public class DVDTypeCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MyDVDExportType valueMode   = (MyDVDExportType)value;
            MyDVDExportType paramMode   = (MyDVDExportType)parameter;

            if (valueMode == paramMode)
                return 1;

            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (MyDVDExportType)parameter;
        }
    }

    /// <summary>
    /// Maps each of the three export types to a display name; any other value yields an empty
    /// string. ConvertBack passes the value through unchanged.
    /// </summary>
    public class MyDVDTypeNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            MyDVDExportType valueMode = (MyDVDExportType)value;

            switch (valueMode)
            {
            case MyDVDExportType.DVD_Video:
                return "DVD";
            case MyDVDExportType.AVCHD_Video:
                return "AVCHD";
            case MyDVDExportType.BluRay_Video:
                return "Blu-ray";
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    public class ExportedSizeDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is converted to UInt64, so it must be numeric or a numeric string.
            // It is then inserted into a localized format string. ConvertBack throws, so only
            // one-way bindings can use this converter.
            string sizeDescription              = DescriptionHelper.GetSizeDescription(System.Convert.ToUInt64(value), false);
            string format                       = LocalizationHelper.GetString(
                                                    "Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive/ExportedSizeDescriptionFormat");
            return string.Format(format, sizeDescription);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// FileAlreadyExistEventArgs is the event arguments for the FileAlreadyExist event
    /// </summary>
    public class FileAlreadyExistEventArgs : EventArgs
    {
        /// <summary>
        /// Specifies the name of the file that already exists
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Specifies if the file should be overwritten
        /// </summary>
        bool _overwrite = true;
        
        /// <summary>
        /// Specifies if the export action was closed
        /// </summary>
        bool _isClosed = false;
        
        /// <summary>
        /// Specifies the name of the file that already exists
        /// </summary>
        public FileAlreadyExistEventArgs(string fileName)
        {
            _fileName	= fileName;
        }

        /// <summary>
        /// Specifies the name of the file that already exists
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }
        
        /// <summary>
        /// Specifies if the file should be overwritten
        /// </summary>
        public bool Overwrite
        {
            // Defaults to true, so a raiser sees overwrite when no handler answers.
            // OnTargetDriveModelFileAlreadyExist always assigns it from the user's response.
            get 
            { 
                return _overwrite; 
            }
            set
            {
                if (_overwrite != value)
                    _overwrite	= value;
            }
        }
        
        /// <summary>
        /// Specifies if the export action was closed
        /// </summary>
        public bool IsClosed
        {
            // Defaults to false and is set true only when the user picks Cancel in the overwrite
            // prompt.
            get 
            { 
                return _isClosed; 
            }
            set
            {
                if (_isClosed != value)
                    _isClosed	= value;
            }
        }
    }
}
