/*
 * Keeps one shared cache of asset database objects for the media browser views and warns when an
 * updated record carries error flags. Views call BackEndStartingUp and BackEndShuttingDown in
 * pairs: the first start subscribes to the asset database's change event, and the last shutdown
 * unsubscribes and empties the cache. GetDbObject looks in a dictionary of weak references and
 * falls back to the asset database query on a miss. A bounded queue of strong references keeps
 * recently used objects from being collected. Change events drop or clear cached entries, and on
 * updates they re-fetch each record and may report a warning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using Microsoft.Win32;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// MediaBrowserBackEnd is shared between LibraryUserControl and MediaBrowserWindow along with any other media browser windows.
    /// </summary>
    internal class MediaBrowserSharedBackEnd
    {
        #region Singleton

        private static MediaBrowserSharedBackEnd _instance;
        /// <summary>
        /// Lazily creates the single instance on first access; the constructor is private, so this
        /// property is the only way to get one.
        /// </summary>
        public static MediaBrowserSharedBackEnd Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new MediaBrowserSharedBackEnd();

                return _instance;
            }
        }

        #endregion

        #region BackEndUsageCount

        /// <summary>
        /// Counts callers of BackEndStartingUp that have not yet called BackEndShuttingDown. For
        /// example, two open views leave it at 2, and the event handler stays attached until both
        /// shut down.
        /// </summary>
        private int _backEndRefCount = 0;

        public void BackEndStartingUp()
        {
            // Startup the back end if we are the first one
            if (_backEndRefCount == 0)
                StartUp();

            _backEndRefCount++;
        }

        /// <summary>
        /// Each call must match an earlier BackEndStartingUp; reaching zero detaches the handler
        /// and drops all cached objects.
        /// </summary>
        public void BackEndShuttingDown()
        {
            _backEndRefCount--;

            if (_backEndRefCount == 0)
                Shutdown();
        }

        private void StartUp()
        {
            _assetDbQuery.AssetDbChanged += OnAssetDbChanged;
        }

        private void Shutdown()
        {
            ClearDbObjectCache();
            _assetDbQuery.AssetDbChanged -= OnAssetDbChanged;
        }

        #endregion

        #region DBObjectCache

        /// <summary>
        /// Maps record id to a weak reference, so an entry alone does not keep its object alive; a
        /// collected target counts as a cache miss.
        /// </summary>
        private Dictionary<UInt32, WeakReference> _dbObjectCache = new Dictionary<UInt32, WeakReference>();
        /// <summary>
        /// Holds strong references to the most recently returned objects, which keeps their weak
        /// cache entries alive. The same object can be queued several times, once per GetDbObject
        /// call.
        /// </summary>
        private Queue<IDbObject> _dbObjectMruList = new Queue<IDbObject>();
        private const int _maxCachedDbUsageCount = 1000;

        #endregion

        #region MediaBrowserBackEnd

        /// <summary>
        /// Both services are fetched once here and used for the instance's whole lifetime.
        /// </summary>
        private MediaBrowserSharedBackEnd()
        {
            _errorHandler = PublicInterface.Get<IErrorHandler>();
            _assetDbQuery = PublicInterface.Get<IAssetDbQuery>();
        }

        private void OnAssetDbChanged(object sender, AssetDbChangedEventArgs e)
        {
            // For these actions, a non-empty id list drops only those entries, while an empty list
            // clears the whole cache.
            if (e.Action == AssetDbChangedAction.Update ||
                e.Action == AssetDbChangedAction.ItemRenamed ||
                e.Action == AssetDbChangedAction.ItemMoved ||
                e.Action == AssetDbChangedAction.Clear)
            {
                if (e.RecordIds.Count > 0)
                {
                    foreach (UInt32 recordId in e.RecordIds)
                    {
                        DeleteDbObjectFromCache(recordId);
                    }
                }
                else
                {
                    ClearDbObjectCache();
                }
            }

            // Runs after the removal above, so GetDbObject misses the cache, loads a fresh object
            // from the database, and caches it again before its record is checked.
            if (e.Action == AssetDbChangedAction.Update)
            {
                // If this is an update event, refresh the cached DbObject to reflect the change
                foreach (UInt32 recordId in e.RecordIds)
                {
                    IDbObject dbObj = GetDbObject(recordId);
                    if (dbObj != null)
                    {
                        DbRecord record = dbObj.Record;
                        if (record != null)
                            CheckUpdatedRecordLogErrors(record);
                    }
                }
            }
        }

        /// <summary>
        /// Native function from a DLL that takes a file path and returns a 32-bit codec id,
        /// compared below with FOURCC.CINEFORM.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("MP4FileLibU.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern System.UInt32 Mp4VideoCodecId(string path);

        /// <summary>
        /// Static flags, so each QuickTime check runs at most once per process, even if it finds
        /// nothing.
        /// </summary>
        static bool b_quicktime_cached = false;
        static bool b_quicktime_installed = false;
        static bool b_quicktime_cineform_cached = false;
        static bool b_quicktime_cineform_installed = false;

        /// <summary>
        /// Reads the InstallDir value from a registry key chosen by process bitness. Any exception,
        /// or a missing value, gives null.
        /// </summary>
        private string QuickTimePath()
        {
            try
            {
                string reg_key;
                if (Environment.Is64BitProcess)
                {
                    reg_key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Apple Computer, Inc.\QuickTime";
                }
                else
                {
                    reg_key = @"HKEY_LOCAL_MACHINE\SOFTWARE\Apple Computer, Inc.\QuickTime";
                }
                return (string)Registry.GetValue(reg_key, "InstallDir", null);
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Counts QuickTime as installed only if QuickTime.qts exists under the install directory.
        /// If no path is found, the result stays false, but the cached flag is still set.
        /// </summary>
        private bool IsQuickTimeInstalled()
        {
            if (b_quicktime_cached)
            {
                return b_quicktime_installed;
            }
            string quicktime_path = QuickTimePath();
            if (quicktime_path != null)
            {
                string core_media_path = quicktime_path + @"\QTSystem\QuickTime.qts";
                b_quicktime_installed = System.IO.File.Exists(core_media_path);
            }
            b_quicktime_cached = true;
            return b_quicktime_installed;
        }

        /// <summary>
        /// Same pattern as IsQuickTimeInstalled, but checks for CFHDCodec.qtx under QTComponents.
        /// </summary>
        private bool IsQuickTimeCineformCodecInstalled()
        {
            if (b_quicktime_cineform_cached)
            {
                return b_quicktime_cineform_installed;
            }
            string quicktime_path = QuickTimePath();
            if (quicktime_path != null)
            {
                string core_media_path = quicktime_path + @"\QTComponents\CFHDCodec.qtx";
                b_quicktime_cineform_installed = File.Exists(core_media_path);
            }
            b_quicktime_cineform_cached = true;
            return b_quicktime_cineform_installed;
        }

        /// <summary>
        /// Skips records with neither an error flag nor missing audio, records marked
        /// DoNotShowErrorDialog, and the case of no error handler. For a file record the message
        /// uses the full path; otherwise it uses the display name.
        /// </summary>
        private void CheckUpdatedRecordLogErrors(DbRecord record)
        {
            if ((record.StatusFlags & DbRecordStatusFlags.ErrorFlagsMask) != 0 ||
                (record.StatusFlags & DbRecordStatusFlags.AudioMediaMissing) != 0)
            {
                if ((record.StatusFlags & DbRecordStatusFlags.DoNotShowErrorDialog) == 0)
                {
                    if (_errorHandler != null)
                    {
                        string name = record.DisplayName;
                        DbFileRecord dbFileRecord = record as DbFileRecord;
                        if (dbFileRecord != null)
                        {
                            name = dbFileRecord.FullPath;
                        }
                        // Extension check ignores case, so ".MOV" also matches. Each branch below
                        // reports one warning plus a log line and returns, which skips the generic
                        // warning at the end.
                        if (dbFileRecord != null && dbFileRecord.FileExtension.ToLower() == ".mov")
                        {
                            if (!IsQuickTimeInstalled())
                            {
                                _errorHandler.ReportWarning("Library", StringTranslator.GetString("MediaBrowserBackEnd.dbImportFileDamagedStringGeneric"), StringTranslator.GetString("mainLibraryNameString"));
                                _errorHandler.LogInfo("Library", string.Format(StringTranslator.GetString("MediaBrowserBackEnd.dbImportFileDamagedStringDetail"), name));
                                return;
                            }
                            else if (!IsQuickTimeCineformCodecInstalled())
                            {
                                // Reached only when QuickTime is present but the codec file is
                                // absent. Opens the file by path to read its video codec id.
                                if (FOURCC.CINEFORM == Mp4VideoCodecId(name))
                                {
                                    _errorHandler.ReportWarning("Library", StringTranslator.GetString("MediaBrowserBackEnd.dbImportFileCineformStringGeneric"), StringTranslator.GetString("mainLibraryNameString"));
                                    _errorHandler.LogInfo("Library", string.Format(StringTranslator.GetString("MediaBrowserBackEnd.dbImportFileCineformStringDetail"), name));
                                    return;
                                }
                            }
                        }

                        // The audio check comes after the .mov checks, so a .mov with missing
                        // audio and no QuickTime still produces a warning.
                        if ((record.StatusFlags & DbRecordStatusFlags.AudioMediaMissing) != 0)
                        {
                            // Don't show a dialog if the audio is missing.  This is considered normal operation.
                            return;
                        }
                        _errorHandler.ReportWarning("Library", StringTranslator.GetString("MediaBrowserBackEnd.dbImportFileDamagedStringGeneric"), StringTranslator.GetString("mainLibraryNameString"));
                        _errorHandler.LogInfo("Library", string.Format(StringTranslator.GetString("MediaBrowserBackEnd.dbImportFileDamagedStringDetail"), name));
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the id is absent or the object has been collected. Target can also
        /// become null after IsAlive, so callers must treat null as a miss.
        /// </summary>
        private IDbObject GetCachedDbObject(UInt32 recordId)
        {
            // Check cache
            lock (_dbObjectCache)
            {
                WeakReference weakObj;
                if (_dbObjectCache.TryGetValue(recordId, out weakObj))
                {
                    if (weakObj.IsAlive)
                    {
                        return (weakObj.Target as IDbObject);
                    }
                }
            }
            return null;
        }

        public IDbObject GetDbObject(UInt32 recordId)
        {
            // We should be going through the AssetDb Query for this.
            // Using this custom method to help us avoid hitting the DB multiple times
            // for the same record while in the media browser

            // Check cache
            IDbObject dbObj = GetCachedDbObject(recordId);

            // Did not find one, query the AssetDb for the object
            if (dbObj == null)
            {
                // A null from the query is passed back without caching or queueing anything.
                dbObj = _assetDbQuery.GetDbObject(recordId);
                if (dbObj == null)
                    return null;

                // Cache the object
                lock (_dbObjectCache)
                {
                    _dbObjectCache[recordId] = new WeakReference(dbObj);
                }
            }

            // Add it to the mru list
            lock (_dbObjectMruList)
            {
                // Queued on hits as well as misses. Past 1000 entries the oldest reference is
                // dropped, and its object may then be collected unless it appears again later in
                // the queue.
                _dbObjectMruList.Enqueue(dbObj);

                if (_dbObjectMruList.Count > _maxCachedDbUsageCount)
                {
                    // We are exceeding our max cached objects pop one off
                    _dbObjectMruList.Dequeue();
                }
            }

            return dbObj;
        }

        /// <summary>
        /// Replaces the cache entry with a new object but does not queue it, so the entry lives
        /// only while something else holds the object. If the query returns null, the old entry is
        /// kept.
        /// </summary>
        public void RefreshCachedDbObject(UInt32 recordId)
        {
            // Get the latest from the db
            IDbObject dbObj = _assetDbQuery.GetDbObject(recordId);
            if (dbObj != null)
            {
                lock (_dbObjectCache)
                {
                    _dbObjectCache[recordId] = new WeakReference(dbObj);
                }
            }
        }

        private void ClearDbObjectCache()
        {
            // The queue is cleared under the dictionary's lock rather than its own.
            lock (_dbObjectCache)
            {
                _dbObjectCache.Clear();
                _dbObjectMruList.Clear();
            }
        }

        /// <summary>
        /// Removes only the dictionary entry; queued strong references stay until they age out.
        /// </summary>
        internal void DeleteDbObjectFromCache(UInt32 recordId)
        {
            lock (_dbObjectCache)
            {
                _dbObjectCache.Remove(recordId);
            }
        }

        /// <summary>
        /// Ids are gathered first and removed in a second pass, because removing from the
        /// dictionary while enumerating its Keys would throw.
        /// </summary>
        internal void DeleteSubRecordsFromCache(Guid masterRecordGuid)
        {
            //Get a list of subRecords to remove
            List<UInt32> subRecords = new List<uint>();
            foreach (UInt32 recId in _dbObjectCache.Keys)
            {
                IDbObject obj = GetCachedDbObject(recId);
                if(obj != null)
                {
                    DbSubRecord subRecord = obj.Record as DbSubRecord;
                    if(subRecord != null && subRecord.SuperRecordId == masterRecordGuid)
                    {
                        subRecords.Add(subRecord.Id);
                    }
                }
            }

            lock (_dbObjectCache)
            {
                foreach(UInt32 id in subRecords)
                {
                    _dbObjectCache.Remove(id);
                }
            }
        }

        /// <summary>
        /// Unlike RefreshCachedDbObject, this asks the query to update the existing cached object
        /// in place. If the record is not cached or has been collected, nothing happens.
        /// </summary>
        public void RefreshRecord(UInt32 recordId)
        {
            // Check cache
            WeakReference weakObj;
            IDbObject dbObject = null;
            lock (_dbObjectCache)
            {
                if (_dbObjectCache.TryGetValue(recordId, out weakObj))
                {
                    if (weakObj.IsAlive)
                    {
                        dbObject = (weakObj.Target as IDbObject);
                    }
                }
            }

            // Update the db from the assetdb manager 
            if (dbObject != null)
                _assetDbQuery.RefreshDbObject(dbObject);
        }

        #endregion

        /// <summary>
        /// Both are assigned once in the constructor; _errorHandler is checked for null before use,
        /// while _assetDbQuery is used directly.
        /// </summary>
        private IAssetDbQuery _assetDbQuery;
        private IErrorHandler _errorHandler;
    }
}
