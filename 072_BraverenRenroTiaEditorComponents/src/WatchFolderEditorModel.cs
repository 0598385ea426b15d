/*
 * Edits the list of folders watched by the asset watcher service. It reads the folders from the
 * first IFolderWatcher the service reports and wraps them as UiWatchFolder items in an observable
 * collection. It tracks whether that collection differs from a cloned snapshot. On apply, it
 * rewrites the watcher's folder list, optionally removes the database records found under dropped
 * or newly unassigned folders, saves the list and restarts the watcher. The folders must be read,
 * through the Folders getter or InitializeCommand, before CanAddFolder or ApplyChanges use
 * _folders and _folderWatcher. Record removal runs asynchronously on a command sequence, reports
 * through Progress and can be canceled with CancelRemoveDbItems.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia;
using Braveren.RenroTia.EditorComponents.WatchFolderEditor;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
    public class WatchFolderEditorModel : CommandEnabledModel, IApplyCancel
    {
        /// <summary>
        /// Values of Status: Ok after a check passes, NoWatcherFound when ReadFolders finds no
        /// IFolderWatcher, and CantAddFolder for a duplicate or nested path or a failed AddFolder.
        /// </summary>
        public enum Error
        {
            Ok,
            NoWatcherFound,
            CantAddFolder,
        }

        /// <summary>
        /// One-shot flag that the view sets before it adds or removes a folder; IsDirty reports
        /// dirty once and clears it, so each flagged collection change counts as unsaved whatever
        /// the snapshot comparison says.
        /// </summary>
        public bool IsRemove = false;
        private readonly ISettings settings = PublicInterface.Get<ISettings>();
        private ObservableCollection<UiWatchFolder> _folders;
        /// <summary>
        /// Clones of the folders taken in ReadFolders; IsDirty compares them with _folders index by
        /// index, so a reordering also counts as a change.
        /// </summary>
        private IList<UiWatchFolder> _initialFolders;
        /// <summary>
        /// Assigned only in ReadFolders and null until then; ApplyChangesInternal dereferences it
        /// without a check.
        /// </summary>
        private IFolderWatcher _folderWatcher;
        private Error _errorStatus;
        private string _errorDetail = "";
        private bool _hasUnsavedChanges;
        private bool _enableButtonStatus;
        private bool _toolTipsEnable;
        private bool _isToolTipsChange;
        /// <summary>
        /// Set by CancelRemoveDbItems and polled in OnRemoveCmdProgressed; reset each time a new
        /// removal is queued.
        /// </summary>
        private bool _isCancelingRemoveCmd;

        /// <summary>
        /// Raised just before the asynchronous remove command is queued.
        /// </summary>
        public event EventHandler RemoveDbItemsStarting;

        /// <summary>
        /// Raised at the start of every ApplyChanges call, even when nothing is pending.
        /// </summary>
        public event EventHandler ApplyWatchFolder;
        /// <summary>
        /// Relays each progress step of the remove command together with the name of the current
        /// record.
        /// </summary>
        public event EventHandler<WatchFolderEditorProgressEventArgs> Progress;

        /// <summary>
        /// Cleanup before model itself removed
        /// </summary>
        public override bool Shutdown()
        {
            // Removes the registration made under the same key in Initialize.
            TAUManager.UnregisterObject("WatchFolderEditorModel");
            return base.Shutdown();
        }

        /// <summary>
        /// InitializeCommand has no can-execute check; executing it calls ReadFolders.
        /// </summary>
        public WatchFolderEditorModel()
        {
            // Initialize is needed for testing features
            InitializeCommand = new ModelCommand(ExecuteInitialize, null);
        }

        public override void Initialize(MVCInfo info)
        {
            // Registered under the key that Shutdown unregisters.
            TAUManager.RegisterObject("WatchFolderEditorModel", this);

            base.Initialize(info);
        }

        /// <summary>
        /// Reads lazily on first access. If ReadFolders returns early because edits are pending,
        /// _folders stays null and null is returned; if no watcher is found, an empty collection is
        /// returned that has no CollectionChanged handler.
        /// </summary>
        public ObservableCollection<UiWatchFolder> Folders
        {
            get
            {
                if (_folders == null)
                    ReadFolders();

                return _folders;
            }
        }

        public Error Status
        {
            get { return _errorStatus; }
            private set
            {
                // Notifies only on a real change. CanAddFolder resets Status to Ok first, so two
                // failed checks in a row still raise two notifications.
                if (_errorStatus != value)
                {
                    _errorStatus = value;
                    OnPropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// Has no change notification; SetError assigns it before Status, so handlers that react to
        /// Status already see the new detail.
        /// </summary>
        public string ErrorDetail
        {
            get { return _errorDetail; }
        }

        public bool HasUnsavedChanges
        {
            get { return _hasUnsavedChanges; }
            // The change notification lets the view re-query ApplyChangesCommand.
            private set
            {
                if (_hasUnsavedChanges != value)
                {
                    _hasUnsavedChanges = value;
                    OnPropertyChanged("HasUnsavedChanges");
                }
            }
        }

        /// <summary>
        /// Raises no notification. CheckIsDirty compares it with the watcher's IsEnable, and the
        /// view's can-execute checks use it once edits are pending.
        /// </summary>
        public bool EnableButtonStatus
        {
            get { return _enableButtonStatus; }

            set
            {
                if (_enableButtonStatus != value)
                {
                    _enableButtonStatus = value;
                }
            }
        }

        public bool ToolTipsEnable
        {
            get { return _toolTipsEnable; }
            
            set
            {
                if (_toolTipsEnable != value)
                {
                    _toolTipsEnable = value;
                    // Notifies the dependent button text, not this property, because the text is
                    // derived from the flag.
                    OnPropertyChanged("ToolTipsButtonContent");
                }
            }
        }

        /// <summary>
        /// Raises the button-text notification without changing the flag.
        /// </summary>
        public void OnToolTipsPropertyChanged()
        {
            OnPropertyChanged("ToolTipsButtonContent");
        }
         

        public string ToolTipsButtonContent
        {
            get
            {
                // Shows the Disable text while tooltips are enabled and the Enable text while they
                // are disabled.
                return ToolTipsEnable ? StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.ToolTips.Disable") : StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.ToolTips.Enable");
            }
        }

        public bool IsToolTipsChange
        {
            get { return _isToolTipsChange; }
            
            set
            {
                if (_isToolTipsChange != value)
                {
                    _isToolTipsChange = value;
                }
            }
        }

        /// <summary>
        /// Remembered by the view and used as the initial folder-browser path.
        /// </summary>
        public string StartDirectory { get; set; }

        /// <summary>
        /// True from the moment the remove command is queued until its progress reaches 100.
        /// </summary>
        public bool IsRemoveRunning { get; private set; }

        public ICommand InitializeCommand { get; private set; }

        /// <summary>
        /// Only sets a flag; the running command is flagged as canceled at its next progress
        /// notification.
        /// </summary>
        public void CancelRemoveDbItems()
        {
            _isCancelingRemoveCmd = true;
        }

        private void ReadFolders()
        {
            // Pending edits are not overwritten; _folders keeps its current value, so
            // CancelChanges must clear HasUnsavedChanges before it calls this method.
            if (HasUnsavedChanges)
                return;

            _folders = new ObservableCollection<UiWatchFolder>();

            IAssetWatcherService watcherService = PublicInterface.Get<IAssetWatcherService>();

            // The first watcher that casts to IFolderWatcher is kept. Each iteration overwrites
            // the field, so it ends null when none matches.
            foreach (IAssetWatcher watcher in watcherService.Watchers)
            {
                _folderWatcher = watcher as IFolderWatcher;
                if (_folderWatcher != null)
                    break;
            }

            if (_folderWatcher == null)
            {
                // _folders stays as an empty collection, and neither the CollectionChanged handler
                // nor the snapshot is set up.
                SetError("No watcher running?!", Error.NoWatcherFound);
                return;
            }


            // The watcher is stopped while its folder list is edited here; ApplyChangesInternal
            // starts it again.
            _folderWatcher.Stop();
            _folderWatcher.ReadFoldersFromStorage();

            // Each wrapper gets this model as its second argument.
            foreach (WatchFolder folder in _folderWatcher.Folders)
                _folders.Add(new UiWatchFolder(folder, this));


            // The handler is subscribed only after filling, so the initial adds do not mark the
            // model dirty.
            _folders.CollectionChanged += OnFoldersChanged;

            // Bindings that read the property earlier may have received null.
            OnPropertyChanged("Folders");

            //copy initial folder state so we can detect changes
            _initialFolders = new List<UiWatchFolder>(_folders.Count);
            // Clones keep the snapshot unaffected when the live items are edited.
            foreach (UiWatchFolder folder in _folders)
                _initialFolders.Add(folder.Clone());

            HasUnsavedChanges = false;
        }

        /// <summary>
        /// Every add, remove or move in the collection re-evaluates the dirty state.
        /// </summary>
        public void OnFoldersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            CheckIsDirty();
        }

        /// <summary>
        /// Compares the candidate path case-insensitively with each existing folder. It rejects an
        /// equal path, a path inside an existing folder, and a path that contains an existing
        /// folder. For example, with "D:\Lib" watched, "D:\Lib\Music" is rejected as a subfolder,
        /// and with "D:\Lib\Music" watched, "D:\Lib" is rejected because it contains it. _folders
        /// must already have been read.
        /// </summary>
        public bool CanAddFolder(string path)
        {
            // Clears any previous error so that a passing check leaves Status at Ok.
            SetError("", Error.Ok);
            string pathLower = path.ToLower();

            foreach (UiWatchFolder folder in _folders)
            {
                string folderPathLower = folder.Path.ToLower();

                if (pathLower == folderPathLower)
                {
                    SetError(
                        String.Format(
                            StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.CantAddExistingErrorMessage"),
                            path), Error.CantAddFolder);

                    return false;
                }

                // Appending the separator keeps siblings that share a prefix apart: "c:\media2"
                // does not start with "c:\media\".
                if (pathLower.StartsWith(folderPathLower + "\\"))
                {
                    SetError(String.Format(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.CantAddSubFolderErrorMessage"),
                            path), Error.CantAddFolder);

                    return false;
                }

                // This is the reverse case. The message is formatted with the new folder's name,
                // the existing folder's path and the new path.
                if (folderPathLower.StartsWith(pathLower + "\\"))
                {
                    SetError(String.Format(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.RemoveMessage"),
                            System.IO.Path.GetFileName(path),
                            folder.Path,
                            path), Error.CantAddFolder);

                    return false;
                }
            }

            return true;
        }




        /// <summary>
        /// Raises ApplyWatchFolder, then applies with the confirmation question enabled.
        /// </summary>
        public bool ApplyChanges()
        {
            if(ApplyWatchFolder != null)
                ApplyWatchFolder(this, EventArgs.Empty);
            return ApplyChangesInternal();
        }

        private bool ApplyChangesInternal(bool askQuestion = true)
        {
            // With nothing pending, it returns true without touching the watcher or the settings.
            if (HasUnsavedChanges == false)
                return true;

            IPixieHandler pixie = PublicInterface.Get<IPixieHandler>();

            SetError("", Error.Ok);

            //save the former list of folders to determine which folders to remove
            IList<string> currentFolders = _folderWatcher.Folders.Select(folder => folder.Path).ToList();

            //keep former folders in mind that are modified
            IList<UiWatchFolder> currentUiFolders = _folderWatcher.Folders.Select(folder => new UiWatchFolder(folder, null)).ToList();
            
            // The watcher's list is cleared and every edited folder is added back. currentFolders
            // then ends up holding the paths to purge: previously watched paths that were not
            // added back, plus paths that have just become NotAssigned.
            _folderWatcher.RemoveAllFolders();

            //set the new list of folders
            foreach (UiWatchFolder folder in _folders)
            {
                FolderWatcherError error;
                // When the feature check is off and the folder is NotAssigned, it is added with
                // its own options. Otherwise, it is added with DontAddItemsToDatabase OR'd into
                // its options.
                if (pixie.IsFeatureEnabled(PixieFeatureenum.Pixie_Feature_RestrictTransferManagerWatchFolderSettingsTarget) == false &&
                    folder.Options == FolderWatcherOptions.NotAssigned)
                {
                    error = _folderWatcher.AddFolder(folder.Path, folder.Options);

                    //mark the folder that just becomes unassigned to be removed from the database
                    UiWatchFolder currentWFolder = folder;
                    // The path is compared exactly, including case, unlike CanAddFolder. For
                    // example, "C:\A" that was MediaExtensions and is now NotAssigned:
                    // currentFolders goes from ["C:\A"] to ["C:\A","C:\A"], the removal below
                    // drops one entry, and "C:\A" stays marked for purging.
                    UiWatchFolder formerWFolder = currentUiFolders.FirstOrDefault(p => p.Path == currentWFolder.Path);
                    if (formerWFolder != null && formerWFolder.Options != FolderWatcherOptions.NotAssigned)
                    {
                        currentFolders.Add(folder.Path);
                    }
                }
                else
                {
                    error = _folderWatcher.AddFolder(folder.Path, folder.Options | FolderWatcherOptions.DontAddItemsToDatabase);
                }

                // On any AddFolder error, the watcher's list is reloaded from storage and false is
                // returned. This skips the write, the restart and the settings steps, and
                // HasUnsavedChanges stays true.
                switch (error)
                {
                    case FolderWatcherError.CantAddExistingFolder:
                        SetError(
                            String.Format(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.CantAddExistingErrorMessage"), folder.Path),
                            Error.CantAddFolder);
                        _folderWatcher.ReadFoldersFromStorage();
                        return false;

                    case FolderWatcherError.CantAddSubFolder:
                        SetError(String.Format(StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.CantAddSubFolderErrorMessage"), folder.Path),
                            Error.CantAddFolder);
                        _folderWatcher.ReadFoldersFromStorage();
                        return false;

                    case FolderWatcherError.None:
                        break;

                    default:
                        // For errors without a specific message, the detail is just the folder
                        // path.
                        SetError(folder.Path, Error.CantAddFolder);
                        _folderWatcher.ReadFoldersFromStorage();
                        return false;
                }

                //folder still exists, don't need to be removed from the database
                int index = currentFolders.IndexOf(folder.Path);
                // IndexOf removes only the first occurrence, which is what keeps a duplicated
                // NotAssigned path in the list.
                if (index >= 0)
                {
                    currentFolders.RemoveAt(index);
                }
            }

            //remove all media that is not under some other watch folder
            if (currentFolders.Count > 0)
            {
                // The Delete texts are the defaults; when the feature check is off, the Disable
                // texts replace them.
                string deleteStr = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Delete");
                string message = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.DeleteMessage");
                                     
                if (!pixie.IsFeatureEnabled(PixieFeatureenum.Pixie_Feature_RestrictTransferManagerWatchFolderSettingsTarget))
                {
                    deleteStr = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Disable");
                    message = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.DisableMessage");
                }

                // Without the question, removal always runs; with it, the dialog's default button
                // is No.
                if (!askQuestion || 
                    BraverenMessageBox.Show(Application.Current.MainWindow, message, deleteStr, MessageBoxButton.YesNo, MessageBoxImage.Question,
                        MessageBoxResult.No) == MessageBoxResult.Yes)
                {
                    // Every record id returned by the query built from the remaining paths goes
                    // into a single remove command.
                    string query = AssetDbHelper.BuildFileTreeQuery(currentFolders);
                    List<uint> recordIds = PublicInterface.Get<IAssetDbQuery>().Query(query);

                    IAssetDbRemoveRecordCmd removeCmd = CreateCommand<IAssetDbRemoveRecordCmd>();
                    foreach (var recordId in recordIds)
                    {
                        removeCmd.RecordIds.Add(recordId);
                    }

                    // The sequence is created once and reused, with notifications dispatched on
                    // the application's UI dispatcher.
                    if (CommandSequence == null)
                    {
                        ICommandSequenceManager manager = PublicInterface.Get<ICommandSequenceManager>();
                        CommandSequence = manager.CreateCommandSequence("WatchFolderEditor Sequence", new WPFCommandNotificationDispatcher(Application.Current.Dispatcher));
                    }

                    {

                        if (CommandSequence != null)
                        {
                            _isCancelingRemoveCmd = false;
                            if (RemoveDbItemsStarting != null)
                                RemoveDbItemsStarting(this, EventArgs.Empty);
                            IsRemoveRunning = true;
                            // The handler is subscribed before ExecuteAsync so no progress is
                            // missed; it unsubscribes itself at 100.
                            CommandSequence.CommandExecutionProgressed += OnRemoveCmdProgressed;
                            CommandSequence.ExecuteAsync(removeCmd, null, null);
                        }
                    }
                }

                // The paths are removed from the watcher whether or not the user confirmed the
                // record removal.
                foreach (string folder in currentFolders)
                {
                    _folderWatcher.RemoveWatcherFolder(folder);
                }
            }

            // The list is saved, then the watcher is restarted with a full scan scheduled.
            _folderWatcher.WriteFoldersToStorage();
            _folderWatcher.Stop();
            _folderWatcher.Start(AssetWatcherStartupMode.ScheduleScanAll);

            // Both keys receive ToolTipsEnable; IsDirty reads the first one back.
            settings.WriteSettingBool("ToolTipsEnableCategory", "ToolTipsEnableTag", ToolTipsEnable);
            settings.WriteSettingBool("IsToolTipsEnableCategory", "IsToolTipsEnableTag", ToolTipsEnable);

            HasUnsavedChanges = false;

            return true;
        }

        /// <summary>
        /// Checks for cancellation, tracks completion and forwards each progress step.
        /// </summary>
        private void OnRemoveCmdProgressed(object sender, CommandExecutionProgressedEventArgs e)
        {
            IAssetDbRemoveRecordCommandInfo cmdInfo = e.CustomCommandInfo as IAssetDbRemoveRecordCommandInfo;
            // Cancellation takes effect only when a progress notification arrives.
            if (_isCancelingRemoveCmd)
            {
                cmdInfo.IsCanceled = true;
            }

            // At 100%, the handler detaches and the running flag is cleared, so the next removal
            // subscribes afresh.
            if (e.Progress >= 100)
            {
                CommandSequence.CommandExecutionProgressed -= OnRemoveCmdProgressed;
                IsRemoveRunning = false;
            }

            // Forwarded after the completion check, so listeners receiving 100 already see
            // IsRemoveRunning as false.
            if (Progress != null)
                Progress(this, new WatchFolderEditorProgressEventArgs(e.Progress, cmdInfo.CurrentRecordName));
        }

        private void SetError(string detail, Error status)
        {
            // The detail is set before Status so that Status listeners read the matching detail.
            _errorDetail = detail;
            Status = status;
        }

        public bool CancelChanges()
        {
            // Clearing both fields lets ReadFolders rebuild the list; it returns early while
            // HasUnsavedChanges is true.
            _folders = null;
            HasUnsavedChanges = false;

            //ask for new data from FolderWatcher to be shown
            ReadFolders();

            return true;
        }

        /// <summary>
        /// When the folder list is unchanged, it also compares the "watchfolders" watcher's
        /// IsEnable with EnableButtonStatus. For example, a watcher that is enabled while
        /// EnableButtonStatus is false counts as unsaved, and so does a missing watcher. If the
        /// service is missing, HasUnsavedChanges is left unchanged.
        /// </summary>
        public void CheckIsDirty()
        {
            if(IsDirty())
            {
                HasUnsavedChanges = true;
            }
            else
            {
                IAssetWatcherService service = PublicInterface.Get<IAssetWatcherService>();
                if (service != null)
                {
                    IFolderWatcher folderWatcher = service.GetWatcherByName("watchfolders") as IFolderWatcher;
                    if (folderWatcher != null && folderWatcher.IsEnable == _enableButtonStatus)
                    {
                        HasUnsavedChanges = false;          
                    }
                    else
                    {
                        HasUnsavedChanges = true;       
                    }
                }
            }
        }

        /// <summary>
        /// Checks in order: the one-shot flag, null states, count, per-item equality, then the
        /// tooltip setting.
        /// </summary>
        private bool IsDirty()
        {
            if (IsRemove)
            {
                IsRemove = false;
                return true;
            }

            if (_folders == null && _initialFolders == null)
                return false; //there are no stored folders and UI is not active. so there are no changes

            // The snapshot exists but the live list does not.
            if (_folders == null)
                return true;         //folders removed

            if (_folders.Count != _initialFolders.Count)
                return true;

            // Equality is whatever UiWatchFolder.Equals defines, checked at matching positions.
            for (int i = 0; i < _folders.Count; i++)
            {
                if (!_initialFolders[i].Equals(_folders[i]))
                    return true;
            }

            //check if toolTips Enable changed
            bool isEnable = settings.ReadSettingBool("ToolTipsEnableCategory", "ToolTipsEnableTag", true);
            // A missing setting counts as true.
            return ToolTipsEnable != isEnable;
        }

        /// <summary>
        /// The parameter is ignored; it just reads the folders.
        /// </summary>
        private void ExecuteInitialize(object param)
        {
            ReadFolders();
        }
    }
}
