/*
 * Packs a document or title into a bundle file, or unpacks a bundle into the configured restore
 * folders, and drives a progress dialog whose text and buttons bind to this model. Each public
 * entry point first checks that the background worker is idle. It then calls Initialize to set the
 * mode and clear progress state, and then RunDialog, which starts the worker at once and, unless
 * the popup is turned off, blocks in a modal dialog until it closes. The worker runs StartProcess.
 * The archiver service calls back on that thread with progress, which feeds the bound properties
 * and returns the cancel flag, and with overwrite questions. The start/cancel/ok and close
 * commands move ButtonState along and set DialogResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.Api.Desktop;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.ElromexTools.ArchiveRestore
{
    public class ArchiveRestoreModel : Model, IAchiveRestoreModel, IPublicInterface
    {
         /// <summary>
         /// True when packing, false when unpacking; the overwrite handler, the progress handler
         /// and StartProcess read it to choose what they do.
         /// </summary>
         private bool _isArchiveProcess;
        /// <summary>
        /// Runs StartProcess off the UI thread; its IsBusy is the guard each entry point uses to
        /// refuse a second run while one is still going.
        /// </summary>
        private readonly System.ComponentModel.BackgroundWorker _worker;

        private readonly IArchiverService _arciveRestoreService;
        /// <summary>
        /// Document packed by the archive paths and checked for missing media in RunDialog; unpack
        /// calls do not set it, so it keeps its last value.
        /// </summary>
        private UInt32 _documentId;
        /// <summary>
        /// Last unpacked file whose name ends with the project extension, captured by the progress
        /// handler; Initialize clears it, so a bundle without such a file yields null.
        /// </summary>
        private string _projectFileName;
        
        /// <summary>
        /// When false, RunDialog returns true without showing a dialog while the worker is still
        /// running; only CreateTitleBundle turns it off, and it sets it back to true right after.
        /// </summary>
        private bool _isPopUpDialog = true;
        /// <summary>
        /// Every file name reported by progress events, appended on the worker thread; cleared only
        /// by the UnPackBundle overload that takes a library model, which hands a copy to that
        /// model after the dialog closes.
        /// </summary>
        private List<string> UnPackItemPaths = new List<string>();

        /// <summary>
        /// Set only while OnDoubleClickAxxFileUnPackBundle runs; it makes the overwrite handler
        /// answer yes without asking.
        /// </summary>
        private bool isOnDoubleClickAxxFileUnPackBundle;

        public ArchiveRestoreModel()
        {
            _startOkCancelCommand = new ModelCommand(StartOkCancelCommandExecute, StartOkCancelCommandCanExecute);
            _closeCommand = new ModelCommand(CloseCommandExecute, p => true);

            // The output folders are read once here, so later changes to the folder settings do
            // not reach an instance that already exists.
            var folderSettingsModel = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();

            ProjectOutputPath  = folderSettingsModel.RestoreProjectFolder;
            TitleProjectOutputPath = folderSettingsModel.TitleFilesFolder;
            _arciveRestoreService = PublicInterface.Get<IArchiverService>();
            _arciveRestoreService.ProgressInfo += ArciveRestoreServiceProgressInfoChanged;
            _arciveRestoreService.Overwrite    += ArciveRestoreServiceOverwrite;

            // Cancellation does not use CancelAsync. ToCancelProcess is handed back to the service
            // through each progress event. The constructor attaches no completion handler, because
            // StartProcess sets the result properties itself.
            _worker = new System.ComponentModel.BackgroundWorker { WorkerSupportsCancellation = true, WorkerReportsProgress = true };
            _worker.DoWork += WorkerDoWork;
        }

        /// <summary>
        ///  Create project bundle
        /// </summary>
        public bool CreateBundle(UInt32 documentId, string outProjectBundleFileName)
        {
            // A run that is still finishing keeps its state, so no second run starts beside it.
            if (_worker.IsBusy) return false;
            _documentId = documentId;
            // The empty input name leaves ProjectPath as it was, and no title id or duration is
            // passed for a whole-project bundle.
            Initialize("", outProjectBundleFileName, ID.InvalidId, MTime.Zero, true);
            // RunDialog gives null when the dialog closes without a result, so only an explicit
            // true counts as success.
            return RunDialog() == true;
        }

        /// <summary>
        /// Сreate title project bundle
        /// </summary>
        public bool CreateTitleBundle(uint documentId, ID titleID, MTime titleDur, string outProjectBundleFileName, bool isPackTitleBundle, bool isPopUpDialog)
        {
            if (_worker.IsBusy) return false;
            _documentId = documentId;
            _isPopUpDialog = isPopUpDialog;
            // The title id and duration select what ArchiveTitleProject packs; isPackTitleBundle
            // picks both the pack mode and the asset type registered below.
            Initialize("", outProjectBundleFileName, titleID, titleDur, true, isTitleProject: true, isPackTitleBundle);

            // With the popup off this returns true at once while the worker is still writing; the
            // flag is restored right away so later calls show the dialog again.
            bool result = RunDialog() == true;
            _isPopUpDialog = true;

            // Add title project bundle to the search database
            var importService = PublicInterface.Get<IAssetDbImport>();
            // A dialog closed with its close button after the work ended gives false, yet the
            // bundle was written.
            if (importService != null && (result || ButtonState == ArchiveRestoreButtonState.Ok))
            {
                DbFileRecord record = null;
                ImportInfo importInfo = new ImportInfo();
                importInfo.AssetTypeId = AssetDbHelper.GetTypeId(isPackTitleBundle ? TitleEditorAssetTypes.TitleProjectBundle : TitleEditorAssetTypes.TitleProject);
                // Captured now, so a deferred import still uses this run's file even if a later
                // call changes DestinationFile.
                string bundleFile = DestinationFile;
                // Runs only once the bundle was written without an error.
                Action import = () =>
                {
                    if (string.IsNullOrEmpty(ErrorMessage))
                        importService.ImportFile(bundleFile, false, importInfo, ref record);
                };
                if (_worker.IsBusy)
                {
                    // Without the dialog the worker is still writing, so the import waits for it.
                    System.ComponentModel.RunWorkerCompletedEventHandler onCompleted = null;
                    // The handler removes itself on the first completion, so it runs once for this
                    // run only; an exception thrown by StartProcess reaches it as e.Error and
                    // skips the import, and a failure reported through ErrorMessage is skipped
                    // inside import.
                    onCompleted = (s, e) =>
                    {
                        _worker.RunWorkerCompleted -= onCompleted;
                        if (e.Error == null)
                            import();
                    };
                    _worker.RunWorkerCompleted += onCompleted;
                }
                else
                {
                    import();
                }
            }

            return result;
        }

        /// <summary>
        ///  Unpack project bundle
        /// </summary>
        /// <param name="isUnPackTitle">Defines if the archive being unpacked contains a title project</param>
        public bool UnPackBundle(string inProjectBundleFileName, IRichLibraryModel model, out string projectFile, bool isUnPackTitle = false)
        {
            // Initialize nulls the project file name, so projectFile is null unless a file with
            // the project extension was unpacked during this call.
            bool retVal = UnPackBundle(inProjectBundleFileName, model, isUnPackTitle);
            projectFile  = _projectFileName;
            return retVal;
        }

        public bool UnPackBundle(string inProjectBundleFileName, IRichLibraryModel model, bool isUnPackTitle =false)
        {
            if (_worker.IsBusy) return false;
            // Only this overload clears the list; UnpackTitleBundle lets it keep growing.
            UnPackItemPaths.Clear();
            Initialize("", inProjectBundleFileName, ID.InvalidId, MTime.Zero, isArchive: false, isTitleProject: isUnPackTitle);
            // The library model below is updated whatever the result, including after a cancel.
            var result = RunDialog() == true;

            if (model != null)
            {
                // Finds the bundle's name with the casing it has on disk: for an input of
                // C:\b\my.axx and an entry C:\b\My.AXX, the case-ignoring match makes origFile
                // C:\b\My.AXX, and My.AXX is passed on; with no match the input is kept.
                string origFile = inProjectBundleFileName;
                string[] files = Directory.GetFiles(Path.GetDirectoryName(inProjectBundleFileName));
                foreach (string f in files)
                {
                    if (string.Compare(f, origFile, ignoreCase: true) == 0)
                    {
                        origFile = f;
                    }
                }

                // The model gets a copy, not the list that later runs clear and refill.
                List<string> itemsCopy = new List<string>(UnPackItemPaths);
                model.AddUnPackItemsToProjectBin(itemsCopy, Path.GetFileName(origFile));
            }

            return result;
        }       

        #region CustomProperties

        public string Description
        {
            get
            {
                return "Create/Unpack Bundle logic";
            }
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            private set
            {
                if (_title == value) return;
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        private string _destinationFile;
        /// <summary>
        /// The bundle written when packing or read when unpacking; the start command is enabled
        /// only while it is non-empty, and StartProcess does no work without it.
        /// </summary>
        public string DestinationFile
        {
            get { return _destinationFile; }
            set
            {
                if (_destinationFile == value) return;
                _destinationFile = value;
                OnPropertyChanged("DestinationFile");
            }
        }

        private double _progressStep;
        public double ProgressStep
        {
            get { return _progressStep; }
            private set
            {
                if (_progressStep == value) return;
                _progressStep = value;
                OnPropertyChanged("ProgressStep");
            }
        }

        private string _progressFileName;
        public string ProgressFileName
        {
            get { return _progressFileName; }
            private set
            {
                if (_progressFileName == value) return;
                _progressFileName = value;
                OnPropertyChanged("ProgressFileName");
            }
        }

        private string _progressFilePath;
        public string ProgressFilePath
        {
            get { return _progressFilePath; }
            private set
            {
                if (_progressFilePath == value) return;
                _progressFilePath = value;
                OnPropertyChanged("ProgressFilePath");
            }
        }

        private string _successMessage;
        public string SuccessMessage
        {
            get { return _successMessage; }
            private set
            {
                if (_successMessage == value) return;
                _successMessage = value;
                OnPropertyChanged("SuccessMessage");
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set
            {
                if (_errorMessage == value) return;
                _errorMessage = value;
                OnPropertyChanged("ErrorMessage");
            }
        }

        private bool? _dialogResult;
        /// <summary>
        /// Reset clears the backing field directly, so that clear raises no change notification;
        /// any later true or false then differs from null and is always announced.
        /// </summary>
        public bool? DialogResult
        {
            get { return _dialogResult; }

            private set
            {
                if (_dialogResult == value) return;
                _dialogResult = value;
                OnPropertyChanged("DialogResult");
            }
        }

        private bool _isOvrewriteAll;
        /// <summary>
        /// When true, the overwrite handler answers yes for every remaining file without asking;
        /// Reset turns it off for each run.
        /// </summary>
        public bool IsOvrewriteAll
        {
            get { return _isOvrewriteAll; }
            set
            {
                if (_isOvrewriteAll == value) return;
                _isOvrewriteAll = value;
                OnPropertyChanged("IsOvrewriteAll");
            }
        }

        private ArchiveRestoreButtonState _buttonState;
        /// <summary>
        /// Start before a run, Cancel while the worker runs, Ok once StartProcess ends, whether it
        /// succeeded or failed; the start/cancel/ok command acts on this state.
        /// </summary>
        public ArchiveRestoreButtonState ButtonState
        {
            get { return _buttonState; }
            private set
            {
                if (_buttonState == value) return;
                _buttonState = value;
                OnPropertyChanged("ButtonState");
            }
        }

        public bool IsArchiveProcess
        {
            get { return _isArchiveProcess; }
            private set
            {
                if (_isArchiveProcess == value) return;
                _isArchiveProcess = value;
                OnPropertyChanged("IsArchiveProcess");
            }
        }

        private bool _processTitleProject;
        public bool ProcessTitleProject
        {
            get { return _processTitleProject; }
            set
            {
                if (_processTitleProject == value) return;
                _processTitleProject = value;
                OnPropertyChanged("ProcessTitleProject");
            }
        }

        private ID _targetTitleId;
        public ID TargetTitleId
        {
            get { return _targetTitleId; }
            set
            {
                if (_targetTitleId == value) return;
                _targetTitleId = value;
                OnPropertyChanged("TargetTitleId");
            }
        }

        private MTime _targetTitleDuration;
        public MTime TargetTitleDuration
        {
            get { return _targetTitleDuration; }
            set
            {
                if (_targetTitleDuration == value) return;
                _targetTitleDuration = value;
                OnPropertyChanged("TargetTitleDuration");
            }
        }

        private bool _isPackTitleBundle;
        public bool IsPackTitleBundle
        {
            get { return _isPackTitleBundle; }
            set
            {
                if (_isPackTitleBundle == value) return;
                _isPackTitleBundle = value;
                OnPropertyChanged("IsPackTitleBundle");
            }
        }

        #endregion

        #region Commands

        private readonly ICommand _startOkCancelCommand;
        public ICommand StartOkCancelCommand { get { return _startOkCancelCommand; } }

        private bool StartOkCancelCommandCanExecute(object parameter)
        {
            return !string.IsNullOrEmpty(DestinationFile);
        }

        private void StartOkCancelCommandExecute(object parameter)
        {

            // RunDialog calls this while ButtonState is Start after Reset, and that is what starts
            // the worker; RunWorkerAsync would throw if the worker were still busy.
            if (ButtonState == ArchiveRestoreButtonState.Start)
            {
                _worker.RunWorkerAsync();
                ButtonState = ArchiveRestoreButtonState.Cancel;
            }
            else if (ButtonState == ArchiveRestoreButtonState.Cancel)
            {
                // Cancel only raises the flag that the next progress event hands to the service,
                // and ends the dialog with false; the worker may still be finishing, which is why
                // the entry points check IsBusy.
                ToCancelProcess = true;
                DialogResult = false;
            }
            else if (ButtonState == ArchiveRestoreButtonState.Ok)
            {
                DialogResult = true;
            }
        }
        private readonly ICommand _closeCommand;
        public ICommand CloseCommand { get { return _closeCommand; } }
        private void CloseCommandExecute(object parameter)
        {
            // Closing during a run cancels it the same way; closing after it ends only sets the
            // false result.
            if (_worker.IsBusy)
            {
                ToCancelProcess = true;
            }
            DialogResult = false;
        }

        #endregion

        #region Private Variiables

        private string ProjectOutputPath { get; set; }
        private string TitleProjectOutputPath { get; set; }
        private string ProjectPath { get; set; }

        /// <summary>
        /// Written on the UI thread and read on the worker thread by the progress handler and
        /// StartProcess.
        /// </summary>
        private bool ToCancelProcess { get; set; }

        #endregion
        #region Private Methods

        private void Initialize(string inProjectFileName, string outProjectFileName, ID titleId, MTime titleDur, bool isArchive = true, bool isTitleProject = false, bool isPackTitleBundle = false)
        {
            IsArchiveProcess = isArchive;
            ProcessTitleProject = isTitleProject;
            TargetTitleId = titleId;
            TargetTitleDuration = titleDur;
            IsPackTitleBundle = isPackTitleBundle;
            _projectFileName = null;
            Title = isArchive ? string.Format   (StringTranslator.GetString("ElromexTools.ProjectBundle.PackTitle"), Path.GetFileName(outProjectFileName))
                                                :   StringTranslator.GetString("ElromexTools.ProjectBundle.UnPackTitle");
            // Empty names keep the previous values; the shown callers pass only the destination.
            if (!string.IsNullOrEmpty(inProjectFileName))
            {
                ProjectPath         = inProjectFileName;
            }
            if (!string.IsNullOrEmpty(outProjectFileName))
            {
                DestinationFile     = outProjectFileName;        
            }
            // Reset runs after DestinationFile is set, so the start command's availability is
            // re-evaluated against the new file.
            Reset();          
        }

        private bool? RunDialog()
        {
            // A missing-media warning answered No ends the call before any work starts; the check
            // uses _documentId even for unpacking.
            if (_arciveRestoreService.HasMissingMedia(_documentId) &&
                BraverenMessageBox.Show(Application.Current.MainWindow,
                                    string.Format(StringTranslator.GetString("ElromexTools.ProjectBundle.MissingMediaNotificationText")),
                                    StringTranslator.GetString("ElromexTools.ProjectBundle.MissingMediaNotificationCaption"),
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Asterisk) == MessageBoxResult.No)
                return false;
            
            // Starts the worker before the dialog exists, so progress may already be arriving when
            // the window opens.
            StartOkCancelCommandExecute(null);

            if (_isPopUpDialog)
            {
                var dialog = new ArchiveRestoreDialog
                                 {
                                     Owner = BraverenMessageBox.GetActiveWindow()                        
                                 };

                // The dialog binds to this model; clearing the DataContext after ShowDialog
                // returns detaches the closed window's bindings from it.
                dialog.SetBinding(FrameworkElement.DataContextProperty, new System.Windows.Data.Binding { Source = this });
                dialog.ShowDialog();

                dialog.ClearValue(FrameworkElement.DataContextProperty);

                return dialog.DialogResult;
            }
            // Here true only means the work was started, not that it finished.
            return true;
        }

        private void Reset()
        {
            // Returns every bound value to its pre-run state and ButtonState to Start, so the
            // command can start a new run.
            ProgressStep = 0;
            ProgressFilePath = "";
            ProgressFileName = "";
            SuccessMessage = "";
            ErrorMessage = "";
            ToCancelProcess = false;
            IsOvrewriteAll = false;
            ButtonState = ArchiveRestoreButtonState.Start;
            _dialogResult = null;
            ((ModelCommand)_startOkCancelCommand).OnCanExecuteChanged();
        }

        private void ArciveRestoreServiceOverwrite(object sender, FileOverwriteEventArgs e)
        {
            // Called by the service for each existing target file, on the worker thread during a
            // run. Double-click unpacks and packing always overwrite; otherwise overwrite-all
            // answers yes, and if it is off the user is asked.
            if ( isOnDoubleClickAxxFileUnPackBundle)
            {
                e.Overwrite = true;
                return;
            }
            if (IsArchiveProcess)
            {
                e.Overwrite = true;
                return;
            }

            var message = string.Format(StringTranslator.GetString("ElromexTools.ProjectBundle.Overwrite"), e.FileName);

            if (IsOvrewriteAll)
            {
                e.Overwrite = IsOvrewriteAll;
                return;
            }

            // Invoke blocks the worker until the user answers, with No as the default, so
            // e.Overwrite is set before the handler returns to the service.
            Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => 
            e.Overwrite = BraverenMessageBox.Show(message, Title, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            );
        }

        private void ArciveRestoreServiceProgressInfoChanged(object sender, ArchiverProgressEventArgs e)
        {
            // When unpacking, the last reported file ending in the project extension becomes the
            // project file.
            if (!IsArchiveProcess && e.FileName.EndsWith(ProjectFileTypes.ProjectExt, StringComparison.InvariantCultureIgnoreCase))
            {
                _projectFileName = e.FileName;
            }

            UnPackItemPaths.Add(e.FileName);
            // The name is split for display: C:\p\clip.mp4 shows C:\p as the path and \clip.mp4 as
            // the name.
            ProgressFilePath = Path.GetDirectoryName(e.FileName);
            ProgressFileName = @"\"+Path.GetFileName(e.FileName);
            ProgressStep     = e.Percent;
            // Handing the flag back here is the only way a cancel reaches the service.
            e.Cancel         = ToCancelProcess;
        }

        private void WorkerDoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            StartProcess();
        }
 
        private void StartProcess()
        {
            // Runs on the worker thread. An empty destination skips all work and ends in the
            // failure branch.
            bool isSuccess = false;
            if (!string.IsNullOrEmpty(DestinationFile))
            {

                if (!ProcessTitleProject)
                {
                    if (IsArchiveProcess)
                    {
                        isSuccess = _arciveRestoreService.ArchiveProject(_documentId, DestinationFile);
                    }
                    else
                    {                        
                       // Restores create the target folder if needed and pass it as both folder
                       // arguments of RestoreProject.
                       if (!Directory.Exists(ProjectOutputPath))
                       {
                           Directory.CreateDirectory(ProjectOutputPath);
                       }
                       isSuccess = _arciveRestoreService.RestoreProject(DestinationFile, ProjectOutputPath, ProjectOutputPath);
                    }
                }
                else // Titles
                {
                    if (IsArchiveProcess)
                    {
                        isSuccess = _arciveRestoreService.ArchiveTitleProject(_documentId, TargetTitleId, TargetTitleDuration, DestinationFile, IsPackTitleBundle);
                    }
                    else
                    {
                        if (!Directory.Exists(TitleProjectOutputPath))
                        {
                            Directory.CreateDirectory(TitleProjectOutputPath);
                        }

                        isSuccess = _arciveRestoreService.RestoreProject(DestinationFile, TitleProjectOutputPath, TitleProjectOutputPath);
                    }
                }
            }



            if (isSuccess)
            {
                // Success forces the bar to full and moves to Ok, with a message chosen by
                // direction.
                ProgressStep = 100;
                ButtonState = ArchiveRestoreButtonState.Ok;
                if (IsArchiveProcess)
                {
                    SuccessMessage = Application.Current.Resources["AE_Package_Success"] as string;
                }
                else
                {
                    SuccessMessage = Application.Current.Resources["AE_Unpackage_Success"] as string;
                }
            }
            else
            {
                // On cancel the UI thread resets progress and messages, but the error text, Ok
                // state and failure title set right after replace the reset ones, so a cancelled
                // run ends showing an error.
                if (ToCancelProcess)
                {

                    // Oh yeah, we had a synthronization problem between threads
                    // so we need to Dispatch to the Main UI thread
                    // Only the Main UI Thread can change controls like Labels and Buttons....
                    Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    Reset()));
                }

                // Maps the service's error description to a resource key: one starting with an
                // underscore gives the internal-error key, any other description X gives
                // ARError_X, and a key with no resource falls back to ARError_UnknownError.
                var errorKey = _arciveRestoreService.ErrorDescription.StartsWith("_") ? "ARError_InternalError" : ("ARError_"+_arciveRestoreService.ErrorDescription);
                if (!Application.Current.Resources.Contains(errorKey))
                {
                    errorKey = "ARError_UnknownError";
                }
                ErrorMessage = Application.Current.Resources[errorKey] as string;
                ButtonState = ArchiveRestoreButtonState.Ok;
                if (IsArchiveProcess)
                {
                    // The pack failure title names the bundle file; the unpack failure title comes
                    // from application resources.
                    Title = string.Format(StringTranslator.GetString("ElromexTools.ProjectBundle.PackTitle_Fail"), Path.GetFileName(DestinationFile));
                }
                else
                {
                    Title = Application.Current.Resources["ElromexTools.ProjectBundle.UnPackTitle_Fail"] as string;
                }
            }
        }

        #endregion

        #region Interface Implementation

        /// <summary>
        /// Unpacks a double-clicked bundle; files already on disk are overwritten without a prompt.
        /// </summary>
        public bool OnDoubleClickAxxFileUnPackBundle(string inProjectBundleFileName, bool isProcessTitleBundle)
        {
            // The finally clears the flag even if the unpack throws; the model is null, so no
            // project bin is updated.
            isOnDoubleClickAxxFileUnPackBundle = true;
            try
            {
                return UnPackBundle(inProjectBundleFileName, null, isProcessTitleBundle);
            }
            finally
            {
                isOnDoubleClickAxxFileUnPackBundle = false;
            }
        }

        /// <summary>
        /// Unpack title bundle
        /// </summary>
        public bool UnpackTitleBundle(string inProjectBundleFileName, out string projectFile)
        {
            // Unlike UnPackBundle, this neither clears the item list nor hands items to a library
            // model; it returns only the project file found by the progress handler, or null.
            if (_worker.IsBusy) { projectFile = null; return false; }
            Initialize("", inProjectBundleFileName, ID.InvalidId, MTime.Zero, false, true);
            var result = RunDialog() == true;
            projectFile = _projectFileName;
            return result;
        }

        #endregion
    }
}
