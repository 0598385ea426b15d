using System;
using System.Collections.Generic;
using System.IO;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Model of the delete dialog: the library items to remove, whether their files are deleted
    /// from disk as well, and the outcome of the removal.
    /// </summary>
    public class DeleteItemsModel : CommandEnabledModel
    {
        private IList<IDbObject> _dbObjects;
        private List<string> _recordNames = new List<string>();
        private bool _hasFiles;
        private bool _deleteFiles;
        private string _errorMessage;
        private int _numberOfErrorFiles;

        /// <summary>
        /// Records of these kinds are part of the installation and cannot be removed.
        /// </summary>
        private const DbRecordStatusFlags UndeletableFlags = DbRecordStatusFlags.FactoryProvided | DbRecordStatusFlags.Protected;

        public DeleteItemsModel(IList<IDbObject> dbObjects)
        {
            _dbObjects = dbObjects ?? new List<IDbObject>();
            foreach (IDbObject dbObject in _dbObjects)
            {
                if (dbObject == null || dbObject.Record == null)
                {
                    continue;
                }
                _recordNames.Add(dbObject.Record.DisplayName);
                if (dbObject.Record is DbFileRecord)
                {
                    _hasFiles = true;
                }
                if ((dbObject.Record.StatusFlags & UndeletableFlags) != 0 && _errorMessage == null)
                {
                    _errorMessage = StringTranslator.GetString("deleteErrorUndeletableItemsString");
                }
            }
        }

        /// <summary>
        /// False when an item is part of the installation; ErrorMessage then says why.
        /// </summary>
        public bool CanDeleteItems
        {
            get { return _errorMessage == null; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        /// <summary>
        /// Folders to delete; null while the dialog deletes records.
        /// </summary>
        public IList<string> Folders
        {
            get { return null; }
        }

        public IList<string> RecordNames
        {
            get { return _recordNames; }
        }

        /// <summary>
        /// True when at least one item is a file, so it can be deleted from disk too.
        /// </summary>
        public bool HasFiles
        {
            get { return _hasFiles; }
        }

        /// <summary>
        /// True: the files are deleted from disk; false: the items are only removed from the library.
        /// </summary>
        public bool DeleteFiles
        {
            get { return _deleteFiles; }
            set
            {
                if (_deleteFiles != value)
                {
                    _deleteFiles = value;
                    OnPropertyChanged("DeleteFiles");
                }
            }
        }

        /// <summary>
        /// True when a file item lies in one of the watched folders.
        /// </summary>
        public bool AreSelectedFilesWatched
        {
            get
            {
                IAssetWatcherService service = PublicInterface.Get<IAssetWatcherService>();
                IFolderWatcher folderWatcher = service == null ? null : service.GetWatcherByName("watchfolders") as IFolderWatcher;
                if (folderWatcher == null)
                {
                    return false;
                }

                foreach (IDbObject dbObject in _dbObjects)
                {
                    DbFileRecord fileRecord = dbObject == null ? null : dbObject.Record as DbFileRecord;
                    if (fileRecord == null || string.IsNullOrEmpty(fileRecord.FullPath))
                    {
                        continue;
                    }
                    foreach (WatchFolder folder in folderWatcher.Folders)
                    {
                        if (IsInFolder(fileRecord.FullPath, folder.Path))
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Files that could not be deleted by the last ApplyChanges.
        /// </summary>
        public int NumberOfErrprFiles
        {
            get { return _numberOfErrorFiles; }
        }

        /// <summary>
        /// Removes the items from the library, and with DeleteFiles their files from disk, in one
        /// command. Returns false when the command failed or files were left behind.
        /// </summary>
        public bool ApplyChanges()
        {
            _numberOfErrorFiles = 0;
            if (!CanDeleteItems)
            {
                return false;
            }

            IAssetDbRemoveRecordCmd removeCmd = CreateCommand<IAssetDbRemoveRecordCmd>();
            if (removeCmd == null || CommandSequence == null)
            {
                return false;
            }
            foreach (IDbObject dbObject in _dbObjects)
            {
                if (dbObject != null && dbObject.Record != null)
                {
                    removeCmd.RecordIds.Add(dbObject.Record.Id);
                }
            }
            removeCmd.DeleteFiles = _deleteFiles;

            CommandSequence.Execute(removeCmd);

            IAssetDbRemoveRecordCommandInfo info = removeCmd.CustomCommandInfo as IAssetDbRemoveRecordCommandInfo;
            if (info != null && info.NotDeletedFiles != null)
            {
                _numberOfErrorFiles = info.NotDeletedFiles.Length;
            }
            return removeCmd.QuerySuccess() && _numberOfErrorFiles == 0;
        }

        public bool CancelChanges()
        {
            return true;
        }

        private static bool IsInFolder(string filePath, string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath))
            {
                return false;
            }
            string folder = folderPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return filePath.StartsWith(folder, StringComparison.OrdinalIgnoreCase);
        }
    }
}
