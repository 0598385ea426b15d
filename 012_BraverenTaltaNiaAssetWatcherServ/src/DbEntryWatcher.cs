/*
 * Keeps asset database records in step with the files on disk and with effect lock state. Start
 * fetches services, raises DbWatchStart, launches a low-priority background scan of effect and
 * file records, then subscribes to database change events. Stop waits up to a second for the scan,
 * aborts it if needed, and unsubscribes. The scan clears the operator lock on effects the effect
 * manager no longer reports as locked, sets or clears the offline flag on file records, deletes
 * missing drag-and-drop records, and reports missing drives as a warning in DbWatchEnd. Connect
 * must come before Start, because both the scan and the change handler use the access object
 * without checking it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;

using Braveren.TaltaNia.AssetDb;
using Braveren.Pixie;
using Braveren.TaltaNia;


namespace Braveren.TaltaNia.AssetWatcherService
{
    public class DbEntryWatcher : IDbEntryWatcher
    {
        /// <summary>
        /// DbWatchStart is raised on the caller's thread from Start. DbWatchEnd is raised on the
        /// scan thread at the end of every scan, so its handlers run there.
        /// </summary>
        public event EventHandler<AssetWatcherActivityEventArgs> Activity;

        public string Name { get; set; }

        public DbEntryWatcher()
        {
            Name = "DbEntryWatcher";
        }

        public void Connect(IAssetWatcherDBAccess dbAccess)
        {
            _dbAccess = dbAccess;
        }

        /// <summary>
        /// A second call while running returns at once, so only the first Start launches a scan and
        /// subscribes.
        /// </summary>
        public void Start(AssetWatcherStartupMode startupMode)
        {
            AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "DbEntryWatcher.Start()\n");

            if (_isRunning)
            {
                return;
            }

            // Kept for later scans and change events; FixInvalidAssetType and the media lock check
            // skip their work when _assetDbImport is null.
            _assetDbImport = AppFramework.PublicInterface.Get<IAssetDbImport>();
            _purchaseManager = AppFramework.PublicInterface.Get<IPurchaseMusicManager>();

            NotifyActivity(AssetWatcherActivity.DbWatchStart, "");
            
            // The scan runs on its own thread, so Start returns without waiting for it to finish.
            StartScanThread(true);

            _assetDbQuery = AppFramework.PublicInterface.Get<IAssetDbQuery>();
            _assetDbQuery.AssetDbChanged += OnAssetDbChanged;

            _isRunning = true;
        }

        /// <summary>
        /// Starts a new scan; unlike UpdateDbRecordStatus, it does not stop a scan that is already
        /// running first.
        /// </summary>
        public void ReloadDbEntry()
        {
            StartScanThread(true);
        }

        /// <summary>
        /// Waits up to one second for the current scan, aborting it if it is still running, then
        /// starts a fresh one.
        /// </summary>
        public void UpdateDbRecordStatus()
        {
            StopScanThread();
            StartScanThread(false);
        }

        /// <summary>
        /// Each call creates a new thread and overwrites _scanDbThread, so StopScanThread can reach
        /// only the most recent scan. As a background thread it does not keep the process alive.
        /// </summary>
        private void StartScanThread(bool raiseNotifications)
        {
            _raiseNotifications = raiseNotifications;
            _scanDbThread = new Thread(this.ScanDataBase);
            _scanDbThread.IsBackground = true;
            _scanDbThread.Priority = ThreadPriority.Lowest;
            _scanDbThread.Start();
        }

        /// <summary>
        /// Does nothing if no scan was ever started or the last one has ended. Otherwise it waits
        /// up to 1000 ms for the scan to finish and calls Abort if it has not.
        /// </summary>
        private void StopScanThread()
        {
            if (_scanDbThread != null)
            {
                if (_scanDbThread.IsAlive)
                {
                    // Wait for thread to finish, but don't wait forever
                    if (_scanDbThread.Join(1000) == false)
                    {
                        _scanDbThread.Abort();
                    }
                }
            }
        }

        /// <summary>
        /// Runs on whatever thread raises the database event, possibly at the same time as a scan.
        /// Records of unknown type get their type resolved, their offline status refreshed and are
        /// saved; added files that are flagged offline only get their offline status refreshed.
        /// </summary>
        private void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            if (e.RecordIds.Count > 0)
            {
                foreach (uint id in e.RecordIds)
                {
                    IDbObject dbObj = _dbAccess.GetDbObject(id);
                    if (dbObj != null)
                    {
                        DbRecord rec = dbObj.Record;
                        if (rec != null)
                        {
                            // The check for asset type 0 comes first, so an added file of unknown
                            // type takes this branch and is always saved.
                            if (rec.AssetType == 0)     // Constants.UNKNOWN_TYPE
                            {
                                DbFileRecord fileRec = rec as DbFileRecord;
                                if (fileRec != null)
                                {
                                    FixInvalidAssetType(fileRec);

                                    fileRec.UpdateOfflineStatus();
                                    _dbAccess.UpdateRecord(fileRec);
                                }
                            }
                            else if (e.Action == AssetDbChangedAction.AddedFile)
                            {
                                // Additional checking for added files
                                DbFileRecord fileRec = rec as DbFileRecord;
                                // Only records whose Offline bit is set are rechecked; added files
                                // that are already online are left as they are.
                                if (fileRec != null && (fileRec.StatusFlags & DbRecordStatusFlags.Offline) == DbRecordStatusFlags.Offline)
                                {
                                    // If a file is added that was offline, update the status
                                    fileRec.UpdateOfflineStatus();
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Safe to call before Start: the thread and query checks skip work that never happened.
        /// The scan is stopped before the handler is removed.
        /// </summary>
        public void Stop()
        {
            AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "DbEntryWatcher.Stop()\n");

            StopScanThread();

            if (_assetDbQuery != null)
                _assetDbQuery.AssetDbChanged -= OnAssetDbChanged;

            _isRunning = false;
        }

        public void Shutdown()
        {
        }

        public void Remove()
        {
        }

        /// <summary>
        /// The thread body runs an effect pass, then a file pass, then raises exactly one
        /// DbWatchEnd.
        /// </summary>
        void ScanDataBase()
        {
            AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "DbEntryWatcher.ScanDataBase()\n");

            IEffectManager fxMan = AppFramework.PublicInterface.Get<IEffectManager>();
            IEnumerable<IDbObject> fxObjects = _dbAccess.GetDbObjects(new DbFxRecordKeyPattern(Guid.Empty, Guid.Empty, Guid.Empty));
            // The whole effect pass is skipped when the effect manager or the record set is
            // unavailable; the file pass still runs.
            if (fxMan != null && fxObjects != null)
            {
                foreach (IDbObject dbObj in fxObjects)
                {
                    if (dbObj != null)
                    {
                        UpdateFXStatus(fxMan, dbObj);
                    }
                }
            }

            IEnumerable<IDbObject> fileObjects = _dbAccess.GetDbObjects((new DbFileRecordKeyPattern("")));
            if (fileObjects != null)
            {
                foreach (IDbObject dbObj in fileObjects)
                {
                    UpdateFileStatusAndType(dbObj);
                }
            }

            // The drives are joined into one description, for example "E:\, F:\". The list is
            // cleared before the event is raised, so the next scan starts empty.
            if (_missingDrives.Count > 0)
            {
                string missing = string.Join(", ", _missingDrives.ToArray());
                _missingDrives.Clear();
                NotifyActivity(AssetWatcherActivity.DbWatchEnd, AssetWatcherError.Warning, missing);
            }
            else
            {
                NotifyActivity(AssetWatcherActivity.DbWatchEnd, "");
            }
        }

        /// <summary>
        /// Only ever unlocks, never locks. The record must be an effect record with OperatorLocked
        /// set and non-empty effect and UI GUIDs, and the effect manager must no longer report it
        /// as locked; then the record and each of its DbSubRecord children are cleared and saved.
        /// </summary>
        void UpdateFXStatus(IEffectManager fxMan, IDbObject dbObject)
        {
            DbFxRecord fxRec = dbObject.Record as DbFxRecord;
            if (fxRec == null) return;

            if ((fxRec.StatusFlags & DbRecordStatusFlags.OperatorLocked) == 0) return;
            if (fxRec.EffectGuid == Guid.Empty || fxRec.UIGuid == Guid.Empty) return;

            if (fxMan.IsLocked(new OperatorId(fxRec.EngineGuid, fxRec.EffectGuid, fxRec.UIGuid)))
                return; // Yes, it is locked again.

            UpdateRecordLockedState(fxRec, false);

            IEnumerable<IDbObject> subObjects = _dbAccess.GetSubDbObjects(dbObject);
            if (subObjects == null) return;

            foreach (IDbObject subObj in subObjects)
            {
                if (subObj != null && subObj.Record is DbSubRecord)
                {
                    UpdateRecordLockedState(subObj.Record, false);
                }
            }
        }

        /// <summary>
        /// Saves the record on every call, even when the flag was already in the requested state.
        /// </summary>
        private void UpdateRecordLockedState(DbRecord record, bool locked)
        {
            if (locked)
            {
                record.StatusFlags |= DbRecordStatusFlags.OperatorLocked;
            }
            else
            {
                record.StatusFlags &= ~DbRecordStatusFlags.OperatorLocked;
            }
            _dbAccess.UpdateRecord(record);
        }

        /// <summary>
        /// The flags are snapshotted in oldStat, so every branch below tests the original status,
        /// and the save at the end happens only when something changed.
        /// </summary>
        void UpdateFileStatusAndType(IDbObject dbObject)
        {
            DbFileRecord fileRec = dbObject.Record as DbFileRecord;
            if (fileRec == null) return;

            DbRecordStatusFlags oldStat = fileRec.StatusFlags;
            var path = fileRec.FullPath;

            // Check if drive and dir/UNC exist
            var drive = Path.GetPathRoot(path);
            bool uncExists = false;
            // Once a drive is listed as missing, later records on it skip all disk checks and go
            // straight to the fallback branches. For example, the first Normal record on an absent
            // "E:\" adds "E:\", and every later E: record in the same scan is treated as absent.
            if (!_missingDrives.Contains(drive))
            {
                // A drive is recorded as missing only when this record's status is exactly Normal;
                // an already-flagged record on an absent drive falls through to File.Exists
                // instead.
                if (!Directory.Exists(drive) && oldStat == DbRecordStatusFlags.Normal)
                {
                    _missingDrives.Add(drive);
                }
                // drive (or directory) exists, now also check the file        
                else
                {
                    try
                    {
                        if (File.Exists(path))
                        {
                            uncExists = true;
                        }
                    }
                    catch { } // UNC share not allowed
                }
            }

            bool removed = false;

            if (uncExists)
            {
                // Turn off offline flag if set
                fileRec.StatusFlags &= ~DbRecordStatusFlags.Offline;

                if ((fileRec.StatusFlags & DbRecordStatusFlags.OperatorLocked) != 0 && _assetDbImport != null && !(_assetDbImport.IsMediaFileFeatureLocked(path)))
                {
                    // Media file not locked.  Remove operatorlocked flag from the record because it is no longer locked
                    fileRec.StatusFlags &= ~DbRecordStatusFlags.OperatorLocked;
                }
            }
            else if ((oldStat & DbRecordStatusFlags.IsDragDrop) != 0)
            {
                _dbAccess.RemoveRecord(fileRec.Id);
                removed = true;
            }
            else if (((oldStat & DbRecordStatusFlags.IsKeyframed) != 0) && path.StartsWith("http"))
            {
                fileRec.StatusFlags = DbRecordStatusFlags.IsKeyframed;
            }
            // Workaround - when loading gallery effect, curveset media does not indicate an http type path (could be Pixie problem)
            else if (((oldStat & DbRecordStatusFlags.IsCurveSet) != 0) && path.StartsWith("http"))
            {
                fileRec.StatusFlags = DbRecordStatusFlags.IsCurveSet;
            }
            // The file or UNC share is missing, set offline status
            else
            {
                fileRec.StatusFlags |= DbRecordStatusFlags.Offline;
            }

            // Compares against the snapshot taken before any change, so unchanged records cause no
            // database write.
            if (!removed && oldStat != fileRec.StatusFlags)
            {
                _dbAccess.UpdateRecord(fileRec);
            }
        }

        /// <summary>
        /// Changes only the in-memory record; the callers shown save it afterwards through
        /// UpdateRecord.
        /// </summary>
        void FixInvalidAssetType(DbFileRecord rec)
        {
            if (_assetDbImport != null)
            {
                if (rec.AssetType == 0)
                {
                    rec.AssetType = _assetDbImport.GetAssetTypeForFile(rec.FullPath);
                    AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "DbEntryWatcher: Set asset type " + rec.AssetType + 
                        " for file record '" + rec.FullPath + "'\n");
                }
            }
        }

        /// <summary>
        /// Raises Activity on the calling thread with no error value; nothing is raised when no
        /// handler is attached.
        /// </summary>
        private void NotifyActivity(AssetWatcherActivity a, string description)
        {
            if (Activity != null)
            {
                Activity(this, new AssetWatcherActivityEventArgs(this, a, description));
            }
        }

        /// <summary>
        /// Same as the other overload but carries an error level, which the scan uses for the
        /// missing-drive warning.
        /// </summary>
        private void NotifyActivity(AssetWatcherActivity a, AssetWatcherError error, string description)
        {
            if (Activity != null)
            {
                Activity(this, new AssetWatcherActivityEventArgs(this, a, error, description));
            }
        }

        /// <summary>
        /// Set by Connect and used by the scan and the change handler without a null check.
        /// </summary>
        private IAssetWatcherDBAccess _dbAccess;
        private IAssetDbImport _assetDbImport;
        private IAssetDbQuery _assetDbQuery;
        private Thread _scanDbThread;
        private bool _isRunning;
        private bool _raiseNotifications;
        private IPurchaseMusicManager _purchaseManager;

        /// <summary>
        /// Drives found missing during the current scan. Only the scan thread reads or writes it,
        /// and it is cleared at the end of any scan that filled it.
        /// </summary>
        List<string> _missingDrives = new List<string>();
    }

}
