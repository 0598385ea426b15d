/*
 * Removes a batch of database records as an undoable command and, when DeleteFiles is set, also
 * deletes the files behind file records. DoCore walks Records in order. It saves each record it
 * reaches for UndoCore, lists the paths or names it failed to remove in _notDeletedFiles, and
 * reports progress until it finishes or is canceled. UndoCore only re-adds the saved records
 * through AssetDb.AddRecord.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.TaltaNia.AssetDb
{
    [Serializable]
    internal class AssetDbRemoveRecordCmd : AssetDbRecordBaseCmd, IAssetDbRemoveRecordCmd
    {
        /// <summary>
        /// Null until DoCore runs; after that it holds only the records DoCore reached, and
        /// UniqueName and UndoCore use it.
        /// </summary>
        private IList<DbRecord> _savedRecords;
        private readonly List<string> _notDeletedFiles = new List<string>();
        private bool _deleteFiles;

        /// <summary>
        /// Not serialized; CustomCommandInfo rebuilds it lazily, over _notDeletedFiles, whenever it
        /// is null.
        /// </summary>
        [NonSerialized]
        private CAssetDbRemoveRecordCommandInfo _customInfo;

        static Braveren.TaltaNia.IMediaManager _mediaManager;

        public AssetDbRemoveRecordCmd() : base(typeof(Braveren.TaltaNia.AssetDb.IAssetDbRemoveRecordCmd), "RemoveRecord") { }

        public override string Description
        {
            get
            {
                return "Remove record from database";
            }
        }

        /// <summary>
        /// After a run canceled at 2 of 5 records this reads "Delete 2 items"; a single record
        /// gives "Delete " plus its display name.
        /// </summary>
        public override string UniqueName
        {
            get
            {
                IList<DbRecord> records = _savedRecords ?? Records;

                if (records.Count == 1)
                {
                    return "Delete " + records[0].DisplayName;
                }
                else
                {
                    return "Delete " + records.Count.ToString() + " items";
                }
            }
        }

        public override bool ProvidesProgress
        {
            //indicate that this command provides progress.
            get { return true; }
        }

        public virtual bool DeleteFiles
        {
            get
            {
                return _deleteFiles;
            }
            set
            {
                _deleteFiles = value;
            }
        }

        public override void DoCore()
        {
            _savedRecords = new List<DbRecord>();
            _notDeletedFiles.Clear();
            Success = true;
            // The getter creates the info object if needed; this local keeps using that object for
            // progress and cancel checks even if _customInfo is nulled below.
            CAssetDbRemoveRecordCommandInfo commandInfo = CustomCommandInfo as CAssetDbRemoveRecordCommandInfo;
            // Used only as a divisor inside the loop, so an empty Records list never divides by
            // zero.
            int totalRecords = Records.Count;
            var contentAnalysis = AppFramework.PublicInterface.Get<IContentAnalysisService>();
            var assetWatcher = AppFramework.PublicInterface.Get<IAssetWatcherService>();
            IFolderWatcher fw = null;
            if (assetWatcher != null)
            {
                // fw stays null when there is no watcher service or the watcher found is not an
                // IFolderWatcher; every use below is guarded.
                fw = assetWatcher.GetWatcherByName("watchfolders") as IFolderWatcher;
            }
            AppFramework.PublicInterface.Get<IRuntime>().Flush();
            int processedRecords = 0;
            if (contentAnalysis != null)
            {
                contentAnalysis.FlushCache(Guid.Empty);
            }
            PInvoke.Scope(0L);
            foreach (DbRecord record in Records)
            {
                if (DeleteFiles == true)
                {
                    DbFileRecord fileRecord = record as DbFileRecord;
                    bool isMediaFile = false;
                    if (fileRecord != null)
                    {
                        string filePath = fileRecord.FullPath;
                        if (fw != null)
                        {
                            // The watcher ignores the path while it is being removed and stops
                            // ignoring it below, whatever the outcome.
                            fw.AddToIgnoredFiles(filePath);
                        }
                        // With no media manager available this returns true, so every file then
                        // takes the media path.
                        isMediaFile = IsMediaFile(filePath);
                        bool recordsRemoved = AssetDb.RemoveRecord(record.Id);
                        if (isMediaFile == true)
                        {
                            using (ManagedFileHandle fileHandle = new ManagedFileHandle(fileRecord.FullPath))
                            {
                                PInvoke.UnloadMedia(fileHandle);
                            }
                        }
                        if (recordsRemoved)
                        {
                            // Media files are shrunk instead of deleted; other deletes swallow
                            // exceptions, and the File.Exists check below is what catches a
                            // failure in either case.
                            if (isMediaFile)
                            {
                                using (ManagedFileHandle fileHandle = new ManagedFileHandle(fileRecord.FullPath))
                                {
                                    PInvoke.Shrink(fileHandle);
                                }
                            }
                            else
                            {
                                try
                                {
                                    File.Delete(fileRecord.FullPath);
                                }
                                catch (Exception)
                                {
                                }
                            }
                            bool fileExists = File.Exists(filePath);
                            // if file exists even after deletion. It means we need to notify user.
                            if (fileExists == true)
                            {
                                _notDeletedFiles.Add(filePath);
                                Success = false;
                                _customInfo = null; // Make sure that we recreate _customInfo on an Undo
                            }
                        }
                        else
                        {
                            // A failed record removal lists the path but leaves Success true; only
                            // a file that survives deletion clears Success.
                            _notDeletedFiles.Add(filePath);
                            _customInfo = null; // Make sure that we recreate _customInfo on an Undo
                        }
                        if (fw != null)
                        {
                            fw.RemoveFromIgnoredFiles(filePath);
                        }
                    }
                    else
                    {
                        AssetDb.RemoveRecord(record.Id);
                    }
                }
                else
                {
                    // Here failures are listed by display name, and Success also stays unchanged.
                    if (!AssetDb.RemoveRecord(record.Id))
                    {
                        _notDeletedFiles.Add(record.DisplayName);
                        _customInfo = null; // Make sure that we recreate _customInfo on an Undo
                    }
                }
                // The record is saved even when its removal failed, so UndoCore will try to add it
                // back too.
                _savedRecords.Add(record);

                ++processedRecords;
                commandInfo.CurrentRecordName = record.DisplayName;

                // With 4 records, finishing the third reports 3 * 100.0 / 4 = 75.0.
                CCommandExecutionProgressedEventArgs progressArgs = new CCommandExecutionProgressedEventArgs(processedRecords * 100.0 / totalRecords, null, null);
                base.OnProgress(progressArgs);
                // Checked after the current record is done; later records are neither removed nor
                // saved for undo.
                if (commandInfo.IsCanceled == true) break;
            }
            // Sent even after a cancel.
            CCommandExecutionProgressedEventArgs finalProgressArgs = new CCommandExecutionProgressedEventArgs(100.0, null, null);
            base.OnProgress(finalProgressArgs);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// &amp;= still attempts every record after a failure; the result is true only if all
        /// additions succeed, or if the list is empty.
        /// </summary>
        public override bool UndoCore()
        {
            bool success = true;
            foreach (DbRecord record in _savedRecords)
            {
                success &= AssetDb.AddRecord(record);
            }
            return success;
        }

        public override CommandInfo CustomCommandInfo
        {
            get
            {
                if (_customInfo == null)
                {
                    _customInfo = new CAssetDbRemoveRecordCommandInfo(this.GetPublicType(), this.QuerySuccess(), UniqueId, Simulate, ExecutionMode, _notDeletedFiles);
                }
                return _customInfo;
            }
        }

        /// <summary>
        /// A nonzero QueryFilename result means media; the shared manager lookup is retried on each
        /// call while none has been found.
        /// </summary>
        private bool IsMediaFile(string path)
        {
            if (_mediaManager == null)
                _mediaManager = AppFramework.PublicInterface.Get<Braveren.TaltaNia.IMediaManager>();
            if (_mediaManager != null)
            {
                return _mediaManager.QueryFilename(path) != 0 ? true : false;
            }
            else
                return true;

        }
    }
}
