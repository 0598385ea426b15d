using System;
using System.IO;
using System.Threading;
using System.Data;
using System.Diagnostics;
using System.Collections.Generic;
using Microsoft.Win32;

using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;


namespace Braveren.TaltaNia.AssetWatcherService
{
public class FolderWatcher : IFolderWatcher
{
    /// <summary>
    /// ctor
    /// </summary>
    public FolderWatcher()
        : this("watchfolders")
    {
    }

    /// <summary>
    /// ctor
    /// </summary>
    /// <param name="name">Watcher name</param>
    protected FolderWatcher(string name)
    {
        Name = name;
        _dbImport = PublicInterface.Get<IAssetDbImport>();
        Statistics = PublicInterface.Get<IStatistics>();
        _storage = new WatchFolderStorage(name);
    }

    #region IAssetWatcher

    public string Name
    {
        get;
        set;
    }

    /// <summary>
    /// Activity event. Designates an activity in the watched folders
    /// </summary>
    public event EventHandler<AssetWatcherActivityEventArgs> Activity;

    /// <summary>
    /// Setter for AlwaysUpdate
    /// </summary>
    public bool AlwaysUpdate { set { _alwaysUpdate = true; } }

    /// <summary>
    /// Start monitoring the folder
    /// </summary>
    /// <remarks>
    /// Starts listening for folder changes in the designated folder. If includeSubFolders is true
    /// then the sub-directory tree is scanned
    /// </remarks>
    /// <param name="folder">Full path to folder</param>
    /// <param name="options">Folder options</param>
    /// <returns>Indication of success or failure</returns>
    public FolderWatcherError AddFolder(string folder, FolderWatcherOptions options)
    {
        // Any change to the folder list stops the watcher. The caller must call Start again to
        // reinstall watchers, because Start builds them from storage.
        Stop();
        bool scanRecursive = ((options & FolderWatcherOptions.ScanRecursive) != 0);
        FolderWatcherError error = _storage.AddFolder(folder, options);
        // NOTE: FolderWatcher does not add folder to polling because polling list is built
        // from storage folders list in Start() method.
        if (error != 0)
        {
            // A nonzero error leaves the folder unscanned, and the watcher stays stopped.
            return (error);
        }

        // Scan initial folder content after adding new folder if requested. Note that the new folder will be scaned
        // asynchroniously and may appear later in the list after this call returns.
        if ((options & FolderWatcherOptions.ScanInitialContent) != 0)
        {
            ScanFoldersBackground(folder, scanRecursive);
        }

        return (0);
    }

    public bool RemoveFolder(string folder)
    {
        Stop();
        RemoveWatcherFolder(folder);
        return (_storage.RemoveFolder(folder));
    }

    public bool RemoveAllFolders()
    {
        Stop();
        StopWatcherFolder();
        return (_storage.RemoveAllFolders());
    }

    public IEnumerable<WatchFolder> Folders
    {
        get
        {
            foreach (FolderDescription d in _storage.Folders)
            {
                yield return (new WatchFolder(d.Folder, d.Options));
            }
        }
    }

    public bool IsEnable
    {
        get { return(_storage.IsEnable); }
        set
        {
            // notifying watchers only after value has changed
            if (_storage.IsEnable != value)
            {
                _storage.IsEnable = value;
                // Persisted before watchers are changed, so the stored flag reflects the new state
                // even if restarting fails.
                WriteFoldersToStorage();

                // Enabling drops all file system watchers and stops. Disabling restarts with
                // startup mode 0, which reinstalls watchers for the stored folders.
                if (_storage.IsEnable == true)
                {
                    this.StopWatcherFolder();     

                    //Stop polling
                    this.Stop();
                }
                else
                {
                    //Stop polling
                    this.Stop();

                    //Start polling
                    this.Start(0);
                }
            }
        }
    }

    /// <summary>
    /// Event subscription flags
    /// </summary>
    public FolderWatcherEvents TrackedEvents
    {
        get { return (_trackedEvents); }
        set { _trackedEvents = value; }
    }

    public void Connect(IAssetWatcherDBAccess dbAccess)
    {
        _dbAccess = dbAccess;
    }

    public void Start(AssetWatcherStartupMode startupMode)
    {
        // Don't start the polling thread if the class is enabled
        if ((_storage.IsEnable == true) && (startupMode != AssetWatcherStartupMode.OnParentStart))
        {
            return;
        }

        ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "FolderWatcher.Start()\n");

        // Calling Start twice does not install duplicate watchers or a second scan.
        if (_isRunning == true)
        {
            return;
        }
        _isRunning = true;

        if (startupMode == AssetWatcherStartupMode.OnParentStart)
        {
            StopWatcherFolder();
        }

        foreach (FolderDescription d in _storage.Folders)
        {
            // Don't install a watcher on the folder if the method is only for
            // polling (i.e. the enabled class will monitor its own configuration file)
            if (startupMode != AssetWatcherStartupMode.OnParentStart)
            {
                InstallFSWatchers(d.Folder, d.Recursive);
            }
        }
        NotifyActivity(AssetWatcherActivity.Started, "");

        ScanFoldersBackground();
    }

    /// <summary>
    /// Reload folder listing for purpose of rebooting watcher service
    /// </summary>
    public void ReloadFolder()
    {
    }

    public void StopWatcherFolder()
    {
        foreach (FileSystemWatcher w in _watchers)
        {
            w.EnableRaisingEvents = false;
            w.Dispose();
        }
        _watchers.Clear();
    }


    public void Stop()
    {
        ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "FolderWatcher.Stop()\n");
        if (_isRunning == false)
        {
            return;
        }

        if (_storage.IsEnable == true)
        {
            foreach (FileSystemWatcher watcher in _watchers)
            {
                watcher.EnableRaisingEvents = false;
                watcher.Dispose();
            }
            _watchers.Clear();
        }

        StopFileAddTimer();

        StopScan();

        _isRunning = false;
    }

    public void Shutdown()
    {
        Stop();
        // Join to the scan thread to ensure that it doesn't hold resources
        if (_scanFolderThread != null && _scanFolderThread.IsAlive == true)
        {
            _scanFolderThread.Join();
        }
    }


    private bool StopScan()
    {
        bool scanStopped = false;
        if (_scanFolderThread != null && _scanFolderThread.IsAlive == true)
        {
            // Make sure the scan thread doesn't try to prevent the service
            // from shutting down
            StopScanThread(_scanFolderThread.ManagedThreadId);
            Dbg.FWTrace(String.Format("StopScan(): scan is running, signaling thread {0} to terminate...",
                                      _scanFolderThread.ManagedThreadId));
            scanStopped = true;
	    }

        Dbg.FWTrace("StopScan(): done.");
        return (scanStopped);
    }

    public void Remove()
    {
    }

    public void RemoveWatcherFolder(string folder)
    {
        // first remove any prior watcher on this folder.
        List<FileSystemWatcher> tempWatchers = new List<FileSystemWatcher>(_watchers);
        // Iterates the copy backwards so RemoveAt on _watchers keeps matching indexes. Both
        // watchers for the path, file and folder, are removed.
        for (int index = tempWatchers.Count - 1; index >= 0; index--)
        {
            FileSystemWatcher w = tempWatchers[index];
            if (String.Compare(w.Path, folder, true /*ignoreCase*/) == 0) {
                w.EnableRaisingEvents = false;
                w.Dispose();
                _watchers.RemoveAt(index);
            }
        }
    }

    #endregion


    protected IAssetDbImport _dbImport;
    private IAssetWatcherDBAccess _dbAccess;

    private List<FileSystemWatcher> _watchers = new List<FileSystemWatcher>();
    private Thread _scanFolderThread;
    private bool _isRunning;
    private bool _alwaysUpdate;

    private WatchFolderStorage _storage;
    private Timer _fileAddTimer;
    private FolderWatcherEvents _trackedEvents;

    private List<string> _pendingAdds = new List<string>();

    private int _importingThreadId;
    private List<string> _ignoredFiles = new List<string>();

    /// <summary>
    /// The number of milliseconds to wait to start user activity import after the last user activity
    /// </summary>
    protected const int USERACTIVITY_IMPORT_DELAY_MS = 1000;


    /// <summary>
    /// The minimum number of milliseconds of the last user activity to allow importing files
    /// </summary>
    protected const int USERACTIVITY_IMPORT_THRESHOLD_MS = 5000;


    /// <summary>
    /// Installs the file and folder system watchers on the given folder
    /// </summary>
    private bool InstallFSWatchers(string folder, bool recursive)
    {
        Dbg.FWTrace("InstallFSWatchers(" + folder + ", " + (recursive ? "recursive" : "non-recursive") + ")");
        try
        {
            if (!Directory.Exists(folder))
            {
                return (true);
            }

            // Returns success without installing anything while enabled, and also when the folder
            // does not exist.
            if (_storage.IsEnable == true)
            {
                return (true);
            }

            // Removes earlier watchers on the same path first, so re-adding a folder does not
            // deliver each event twice.
            RemoveWatcherFolder(folder);

            // File watcher
            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = folder;
            // The file watcher reports name and write changes. A separate watcher below reports
            // directory name changes only, so folder events reach the folder handlers.
            watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite;
            watcher.Filter = "*.*";
            watcher.Renamed += OnFileRenamed;
            watcher.Created += OnFileAdded;
            watcher.Deleted += OnFileDeleted;
            watcher.Changed += OnFileChanged;
            watcher.IncludeSubdirectories = recursive;
            watcher.EnableRaisingEvents = true;
            _watchers.Add(watcher);

            // Folder watcher
            watcher = new FileSystemWatcher();
            watcher.Path = folder;
            watcher.NotifyFilter = NotifyFilters.DirectoryName;
            watcher.Filter = "*.*";
            watcher.Renamed += OnFolderRenamed;
            watcher.Created += OnFolderAdded;
            watcher.Deleted += OnFolderDeleted;
            watcher.IncludeSubdirectories = recursive;
            watcher.EnableRaisingEvents = true;
            _watchers.Add(watcher);
        }
        catch (ArgumentException ex)
        {
            Dbg.FWTrace("InstallFSWatchers(): caught exception" + ex.Message);
            return (false);
        }
        catch (FileNotFoundException ex)
        {
            Dbg.FWTrace("InstallFSWatchers(): caught exception" + ex.Message);
            return (false);
        }
        catch (Exception ex)
        {
            Dbg.FWTrace("InstallFSWatchers(): caught exception" + ex.Message);
            return (false);
        }

        return (true);
    }

    private void UninstallFSWatchers(string folder)
    {
        int index = 0;
        foreach (FileSystemWatcher w in _watchers)
        {
            if (String.Compare(w.Path, folder, true /*ignoreCase*/) == 0)
            {
                _watchers.RemoveAt(index);
                return;
            }
            index++;
        }
    }

    private void NotifyActivity(AssetWatcherActivity a, string description)
    {
        if (Activity != null)
        {
            Activity(this, new AssetWatcherActivityEventArgs(this, a, description));
        }
    }

    /// <summary>
    /// Check if the file or folder has any of the Hidden or System attributes set
    /// </summary>
    private bool IsFolderHiddenOrSystem(string fileFolderName)
    {
        string rootFolder = string.Empty;
        try
        {
            // An over-long path is treated as hidden, so its events are dropped.
            rootFolder = Path.GetPathRoot(fileFolderName);
        }
        catch (PathTooLongException)
        {
            // The file or directory path is longer than the path length supported by the OS.
            return (true);
        }
        string currentFolder = fileFolderName;
        // Walks from the path up through its parents, testing each one that exists. For example,
        // "c:\a\b\f.mp4" is tested, then "c:\a\b", then "c:\a". Stripping "c:\a" gives "c:", which
        // is shorter than the root "c:\", so the drive root itself is never tested.
        while (currentFolder.Length >= rootFolder.Length)
        {
            // DirectoryInfo() throws exception only if path is null or empty string and we validate for that
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(currentFolder);
                if (dirInfo.Exists && (dirInfo.Attributes & (FileAttributes.Hidden | FileAttributes.System)) != 0)
                {
                    return (true);
                }
            }
            catch (UnauthorizedAccessException)
            {
                return (true);
            }
            catch (IOException)
            {
                return (true);
            }
            currentFolder = currentFolder.Remove(currentFolder.LastIndexOf(Path.DirectorySeparatorChar));
        }
        return (false);
    }

    private bool ReLinkDbObjectWithPath(IDbObject dbObject, string filepath)
    {
        // Relinks only when the file's asset type still matches the record's type and the import
        // succeeds. Otherwise the existing record is marked offline.
        DbFileRecord rec = dbObject.Record as DbFileRecord;
        if ((rec == null || _dbImport.GetAssetTypeForFile(filepath) == rec.AssetType) && ImportFile(filepath, true, ref rec))
        {
            return true;
        }
        else
        {
            // This is a broken file import. File type has changed or the file became invalid for some reason.
            dbObject.Record.StatusFlags |= DbRecordStatusFlags.IsOffline;
            _dbAccess.UpdateRecord(dbObject.Record);
            return false;
        }
    }

    private void OnFileRenamed(object sender, RenamedEventArgs args)
    {
        if ((TrackedEvents & FolderWatcherEvents.OnFileRenamed) == 0)
            return;

        if (IsFolderHiddenOrSystem(args.OldFullPath))
            return;

        // First tries to move the record at the old path to the new path. If that is not possible,
        // the new path is handled like a new or already known file.
        if (IsWatchedFile(args.OldFullPath))
        {
            IDbObject db = _dbAccess.GetDbObject(new DbFileRecordKeyPattern(args.OldFullPath));
            if (db != null)
            {
                if (ReLinkDbObjectWithPath(db, args.FullPath))
                {
                    NotifyActivity(AssetWatcherActivity.Relinked, args.FullPath);
                    return;
                }
            }
        }

        if (IsWatchedFile(args.FullPath))
        {
            IDbObject db = _dbAccess.GetDbObject(new DbFileRecordKeyPattern(args.FullPath));
            if (db != null)
            {
                // Update relinked object in DB
                if (ReLinkDbObjectWithPath(db, args.FullPath))
                {
                    NotifyActivity(AssetWatcherActivity.Relinked, args.FullPath);
                }
            }
            else
            {
                // We need to create a new file record and queue it for import
                DbFileRecord newRecord = null;
                if (ImportFile(args.FullPath, false, ref newRecord))
                {
                    NotifyActivity(AssetWatcherActivity.Imported, args.FullPath);
                }
            }
        }
    }


    private void OnFileDeleted(object sender, FileSystemEventArgs args)
    {
        if ((TrackedEvents & FolderWatcherEvents.OnFileDeleted) == 0)
            return;

        if (IsFolderHiddenOrSystem(args.FullPath))
            return;

        if (IsWatchedFile(args.FullPath))
        {
            // Listeners get Removed before the record goes offline, then Relinked after the
            // database update.
            NotifyActivity(AssetWatcherActivity.Removed, args.FullPath);
            IDbObject db = _dbAccess.GetDbObject(new DbFileRecordKeyPattern(args.FullPath));
            if (db != null)
            {
                db.Record.StatusFlags |= DbRecordStatusFlags.IsOffline;
                _dbAccess.UpdateRecord(db.Record);
            }

            NotifyActivity(AssetWatcherActivity.Relinked, args.FullPath);
        }
    }


    private void OnFileAdded(object sender, FileSystemEventArgs args)
    {
        if ((TrackedEvents & FolderWatcherEvents.OnFileAdded) == 0)
            return;

        if (IsFolderHiddenOrSystem(args.FullPath))
        {
            return;
        }

        if (IsWatchedFile(args.FullPath))
        {
            QueueAddFile(args.FullPath);
        }
    }

    private void OnFileChanged(object sender, FileSystemEventArgs e)
    {
        if ((TrackedEvents & FolderWatcherEvents.OnFileChanged) == 0)
            return;

        if (IsFolderHiddenOrSystem(e.FullPath))
        {
            return;
        }

        if (IsWatchedFile(e.FullPath))
        {
            QueueAddFile(e.FullPath);
        }
    }

    private void OnFolderRenamed(object sender, RenamedEventArgs args)
    {
        if ((TrackedEvents & FolderWatcherEvents.OnFolderRenamed) == 0)
            return;

        if (IsFolderHiddenOrSystem(args.OldFullPath))
        {
            return;
        }

        AddFilesInDirectory(args.FullPath, true);
    }

    private void OnFolderDeleted(object sender, FileSystemEventArgs args)
    {
        if ((TrackedEvents & FolderWatcherEvents.OnFolderDeleted) == 0)
            return;

        if (IsFolderHiddenOrSystem(args.FullPath))
        {
            return;
        }

        // The trailing separator limits matches to entries inside the deleted folder. For example,
        // "c:\media\" does not match "c:\media2\x.mp4".
        foreach (IDbObject db in _dbAccess.GetDbObjects(new DbFileRecordKeyPattern(args.FullPath + "\\")))
        {
            if (db != null)
            {
                DbFileRecord rec = db.Record as DbFileRecord;
                if (rec != null)
                {
                    if (IsWatchedFile(rec.FullPath))
                    {
                        NotifyActivity(AssetWatcherActivity.Removed, rec.FullPath);
                        db.Record.StatusFlags |= DbRecordStatusFlags.IsOffline;
                        _dbAccess.UpdateRecord(db.Record);
                    }

                    NotifyActivity(AssetWatcherActivity.Relinked, rec.FullPath);
                }
            }
        }
    }


    private void OnFolderAdded(object sender, FileSystemEventArgs args)
    {
        if ((TrackedEvents & FolderWatcherEvents.OnFolderAdded) == 0)
            return;

        if (IsFolderHiddenOrSystem(args.FullPath))
        {
            return;
        }

        AddFilesInDirectory(args.FullPath, true);
    }



    private void QueueAddFile(string path)
    {
        lock(_pendingAdds)
        {
            // Duplicates are dropped, so repeated Changed events for one file queue a single
            // import.
            if (_pendingAdds.Contains(path) == false)
            {
                _pendingAdds.Add(path);
            }
        }

        TriggerFileAddTimer();
    }


    private void ProcessPendingAdds()
    {
        Dbg.FWTrace("ProcessPendingAdds(): " + _pendingAdds.Count.ToString() + " entries");
        List<string> unprocessedFiles = new List<string>();
        foreach (string path in _pendingAdds)
        {
            bool processed = !File.Exists(path);
            try
            {
                if (File.Exists(path))
                {
                    // Opening for read only probes whether the file is still locked by its writer.
                    // A locked file raises IOException and stays queued.
                    using (File.OpenRead(path))
                    {
                        // We don't read the file obviously, we are only checking that the file is NOT locked.
                        // Sometimes it's too soon before Isis releases the file.
                    }
                    processed = true;

                    DbFileRecord newRecord = null;
                    // An entry counts as processed once the file could be opened or is missing.
                    // Only a locked file is kept and retried on the next timer tick.
                    if (ImportFile(path, _alwaysUpdate, ref newRecord) && newRecord != null)
                    {
                        processed = true;
                        NotifyActivity(AssetWatcherActivity.Imported, path);
                    }
                }
            }
            catch (IOException)
            {
                // Means that file is still locked
            }

            if (!processed)
            {
                unprocessedFiles.Add(path);
            }
        }

        // The queue, which is also the lock, is refilled with the leftovers, so an entry leaves
        // the queue only when it has been processed.
        _pendingAdds.Clear();
        _pendingAdds.AddRange(unprocessedFiles);

        // Retry unprocessed files
        if (_pendingAdds.Count > 0)
        {
            TriggerFileAddTimer();
        }
    }

    private void TriggerFileAddTimer()
    {
        // One-shot timer that is only created when none is pending. A burst of add or change
        // events shares one 1000 ms countdown, and later events do not push it back.
        if (_fileAddTimer == null)
        {
            _fileAddTimer = new Timer(OnFileAddTimerElapsed, null,
                                      USERACTIVITY_IMPORT_DELAY_MS,
                                      Timeout.Infinite);

        }
    }

    /// <summary>
    /// Initiate the processing of all the pending files.
    /// </summary>
    private void OnFileAddTimerElapsed(object stateInfo)
    {
        // Cleared first, so the retry call in ProcessPendingAdds can arm a fresh timer.
        StopFileAddTimer();
        // Queue writers in QueueAddFile take this same lock while ProcessPendingAdds runs.
        lock(_pendingAdds)
        {
            ProcessPendingAdds();
        }
    }

    private void StopFileAddTimer()
    {
        if (_fileAddTimer == null)
            return;

        _fileAddTimer.Dispose();
        _fileAddTimer = null;
    }

    /// <summary>
    /// Adds files associated with a folder
    /// </summary>
    /// <param name="dir"></param>
    /// <param name="recursive"></param>
    private void AddFilesInDirectory(string dir, bool recursive)
    {
        Dbg.FWTrace(String.Format("  AddFilesInDirectory({0}, recursive={1})", dir, recursive));

        try
        {
            List<DirectoryInfo> directoryList = new List<DirectoryInfo>();
            DirectoryInfo rootDir = new DirectoryInfo(dir);

            directoryList.Add(rootDir);
            if (recursive == true)
            {
                DirectoryInfo[] subDirList = this.GetSubDirectoriesRecursive(rootDir);
                directoryList.AddRange(subDirList);
            }

            foreach (DirectoryInfo folder in directoryList)
            {
                Dbg.FWTrace(String.Format("  AddFilesInDirectory(): Importing watched files in {0}", folder.FullName));
                foreach (FileInfo file in folder.GetFiles("*.*"))
                {
                    // Checked per file, so cancellation takes effect inside large folders too.
                    if (this.IsScanThreadStopped == true)
                    {
                        return;
                    }

                    if (IsWatchedFile(file.FullName) == false)
                        continue;

                    DbFileRecord newRecord = null;
                    if (ImportFile(file.FullName, _alwaysUpdate, ref newRecord) && newRecord != null)
                    {
                        NotifyActivity(AssetWatcherActivity.Imported, file.FullName);
                    }
                }
            }
        }
        catch (UnauthorizedAccessException)
        {
        }
        catch (DirectoryNotFoundException)
        {
        }
        catch (IOException)
        {
        }
    }



    /// <summary>
    /// Static, so the set of cancelled thread ids is shared by all watcher instances. Cancellation
    /// is cooperative: scan loops poll IsScanThreadStopped between items.
    /// </summary>
    private static HashSet<int> _stoppedScanThreads = new HashSet<int>();

    private void ScanThreadEnded(int threadId)
    {
        lock(_stoppedScanThreads)
        {
            // The id is removed when the thread ends, so a later thread that reuses the managed id
            // does not start out cancelled.
            _stoppedScanThreads.Remove(threadId);
        }
    }

    private bool IsScanThreadStopped
    {
        get
        {
            lock(_stoppedScanThreads)
            {
                return (_stoppedScanThreads.Contains(Thread.CurrentThread.ManagedThreadId));
            }
        }
    }

    private void StopScanThread(int threadId)
    {
        lock(_stoppedScanThreads)
        {
            _stoppedScanThreads.Add(threadId);
        }
    }

    private bool ScanFoldersBackground(string rootFolder, bool recursive)
    {
        _scanFolderThread = new Thread(new ParameterizedThreadStart(ScanFolders));
        // A background thread does not keep the process alive. Lowest priority keeps scanning
        // behind user work.
        _scanFolderThread.IsBackground = true;
        _scanFolderThread.Priority = ThreadPriority.Lowest;
        _scanFolderThread.Name = "FolderWatcher Scan";
        _scanFolderThread.SetApartmentState(ApartmentState.STA);
        // The arguments are unpacked in ScanFolders(object). A null root folder means scan every
        // stored folder.
        _scanFolderThread.Start(new object[] {rootFolder, recursive});

        return (true);
    }

    private bool ScanFoldersBackground()
    {
        return ScanFoldersBackground(null, false);
    }

    private void ScanFolders(object threadParams)
    {
        Dbg.FWTrace(String.Format("FolderWatcher[{0}] ScanFolders(): started thread {1}.",
                                  Name, Thread.CurrentThread.ManagedThreadId));
        object[] param = (object[])threadParams;
        string rootFolder = param[0] as string;
        if (String.IsNullOrEmpty(rootFolder) == true)
        {
            // Root folder was not provided, scan all watched folders
            ScanFolders();
        }
        else
        {
            // Scan one folder (just added). This approach will benefit from faster initial load time
            // when all the folders are added one after another
            bool recursive = (bool)param[1];
            Dbg.FWTrace(String.Format("FolderWatcher[{0}] ScanFolders({1}, {2})",
                                      Name, rootFolder, (recursive ? "recursive" : "non-recursive")));
            ScanFolder(rootFolder, recursive);
        }
        ScanThreadEnded(Thread.CurrentThread.ManagedThreadId);
        Dbg.FWTrace(String.Format("FolderWatcher[{0}] ScanFolders(): thread {1} exiting.",
                                  Name, Thread.CurrentThread.ManagedThreadId));
    }

    private void ScanFolders()
    {
        bool errorDone = false;
        // An InvalidOperationException during a pass restarts the whole pass from the first stored
        // folder. Scanned is raised only after a complete pass, never after cancellation.
        while (!errorDone)
        {
            try
            {
                foreach (FolderDescription d in _storage.Folders)
                {
                    ScanFolder(d.Folder, d.Recursive);
                    if (this.IsScanThreadStopped == true)
                    {
                        return;
                    }
                }
                errorDone = true;
            }
            catch (InvalidOperationException ex)
            {
                Dbg.FWTrace("ScanFolders() handled exception: " + ex.Message);
            }
        }
        NotifyActivity(AssetWatcherActivity.Scanned, "");
        Dbg.FWTrace(String.Format("FolderWatcher[{0}] ScanFolders(): Completed.", Name));
    }

    private void ScanFolder(string folder, bool recursive)
    {
        List<DirectoryInfo> directoryList = new List<DirectoryInfo>();
        DirectoryInfo rootDir;
        try
        {
            rootDir = new DirectoryInfo(folder);
        }
        catch (IOException)
        {
            return;
        }

        if (!rootDir.Exists)
        {
            // Folder could have been deleted
            return;
        }

        directoryList.Add(rootDir);
        if (recursive == true)
        {
            DirectoryInfo[] subDirList = this.GetSubDirectoriesRecursive(rootDir);
            directoryList.AddRange(subDirList);
        }

        foreach (DirectoryInfo folderInfo in directoryList)
        {
            if (this.IsScanThreadStopped == true)
            {
                return;
            }

            AddFilesInDirectory(folderInfo.FullName, recursive);
        }
    }

    private DirectoryInfo[] GetSubDirectoriesRecursive(DirectoryInfo rootDir)
    {
        List<DirectoryInfo> subDirList = new List<DirectoryInfo>();
        this.AddSubDirectoriesRec(rootDir, subDirList);
        return (subDirList.ToArray());
    }

    private void AddSubDirectoriesRec(DirectoryInfo rootDir, List<DirectoryInfo> subDirList)
    {
        if (this.IsScanThreadStopped == true)
        {
            return;
        }

        DirectoryInfo[] children;
        try
        {
            // An unreadable folder contributes no subfolders instead of failing the scan.
            children = rootDir.GetDirectories();
        }
        catch (UnauthorizedAccessException)
        {
            return;
        }
        catch (DirectoryNotFoundException)
        {
            return;
        }
        catch (IOException)
        {
            return;
        }

        foreach (DirectoryInfo subDir in children)
        {
            try
            {
                // A hidden or system folder is skipped together with its whole subtree, because
                // recursion stops there.
                if ((subDir.Attributes & (FileAttributes.Hidden | FileAttributes.System)) == 0)
                {
                    subDirList.Add(subDir);
                    this.AddSubDirectoriesRec(subDir, subDirList);
                }
                else
                {
                    Dbg.FWTrace("AddSubDirectoriesRec(): skipping hidden/system folder " + subDir.FullName);
                }
            }
            catch (UnauthorizedAccessException)
            {
                Dbg.FWTrace("AddSubDirectoriesRec(): skipping inaccessible folder " + subDir.FullName);
            }
        }
    }

    private string MakePathQuery(string path)
    {
        return (@"<SELECT FIELD=""File.Path"" CONDITION=""CNT""><![CDATA[" + path + @"]]></SELECT>");
    }

    #region Folder Storage Methods

    public bool ReadFoldersFromStorage()
    {
        Stop();
        _storage.Read();	

        return(true);
	}

    public bool ReadPreVersionFoldersFromStorage(int curVer)
    {
        Stop();
        _storage.ReadPinnaclePreCache(curVer);

        return (true);
    }

    public bool IsContainPreVersionFolders(int curVer)
    {
        return _storage.IsContainPreCache(curVer);
    }

    public bool WriteFoldersToStorage()
    {
        _storage.Write();

        return (true);
    }

    #endregion

    #region Ignored files list

    private string NormalizedPath(string path)
    {
        // GetFullPath throws on malformed paths, and that exception propagates to callers of the
        // ignored-list and IsWatchedFile methods.
        return Path.GetFullPath(path).ToLowerInvariant();
    }

    public void AddToIgnoredFiles(string filePath)
    {
        lock (_ignoredFiles)
        {
            _ignoredFiles.Add(NormalizedPath(filePath));
        }
    }

    public bool RemoveFromIgnoredFiles(string filePath)
    {
        lock (_ignoredFiles)
        {
            return _ignoredFiles.Remove(NormalizedPath(filePath));
        }
    }

    protected IAssetWatcherDBAccess DbAccess { get { return _dbAccess; } }
    protected IStatistics Statistics { get; private set; }

    #endregion

    #region Import methods
    private static string[] _contentDirectories;
    static FolderWatcher()
    {
        if (Environment.Is64BitProcess)
        {
            _contentDirectories = new string[2];
            _contentDirectories[0] = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Braveren\Studio Content 25", "Main Path", "") as string;
            _contentDirectories[1] = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pinnacle Systems\Studio Content 25", "Main Path", "") as string;

            for (int i = 0; i < _contentDirectories.Length; i++)
            {
                if (!string.IsNullOrEmpty(_contentDirectories[i]))
                {
                    // Lowercased once, so ImportFile can do a plain prefix test against the
                    // lowercased file name. Empty or missing registry values stay empty and are
                    // skipped there.
                    _contentDirectories[i] = _contentDirectories[i].ToLower();
                }
            }
        }
        else
        {
            _contentDirectories = new string[2];
            _contentDirectories[0] = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Braveren\Content", "Main Path", "") as string;
            _contentDirectories[1] = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Pinnacle Systems\Content", "Main Path", "") as string;

            for (int i = 0; i < _contentDirectories.Length; i++)
            {
                if (!string.IsNullOrEmpty(_contentDirectories[i]))
                {
                    _contentDirectories[i] = _contentDirectories[i].ToLower();
                }
            }
        }
    }
    protected virtual bool IsWatchedFile(string fileName)
    {
        // Ignored entries are stored in normalized form, so this lookup is case-insensitive and
        // independent of relative spelling.
        string normalized = NormalizedPath(fileName);
        bool rmv = false;
        lock(_ignoredFiles)
        {
            rmv = _ignoredFiles.Contains(normalized);
        }

        if (rmv)
        {
            return (false);
        }

        // The trailing backslash lets a prefix test match whole folders. For example,
        // "c:\media\clips\a.mp4" gives "c:\media\clips\", which a recursive entry "c:\media\"
        // matches by prefix and a non-recursive entry matches only when it is exactly
        // "c:\media\clips\".
        string folderName = Path.GetDirectoryName(normalized) + @"\";

        // Used when no stored folder matches the file: recursive, with image, audio and video
        // accepted.
        FolderWatcherOptions options = FolderWatcherOptions.ScanRecursive | FolderWatcherOptions.Image | FolderWatcherOptions.Audio | FolderWatcherOptions.Video;

        // Every stored folder is tested and the last match in storage order wins, so a later entry
        // overrides an earlier, broader one.
        foreach (FolderDescription folderDescription in _storage.Folders)
        {
            if ((folderDescription.Options & FolderWatcherOptions.ScanRecursive) != 0)
            {
                if (folderName.StartsWith(NormalizedPath(folderDescription.Folder)))
                {
                    options = folderDescription.Options;
                }
            }
            else if (folderName == NormalizedPath(folderDescription.Folder))
            {
                options = folderDescription.Options;
            }
        }

        // _dbImport is looked up again if it was not available at construction; if it is still
        // missing, the watcher thread gets an exception.
        if (_dbImport == null)
        {
            _dbImport = PublicInterface.Get<IAssetDbImport>();
            if (_dbImport == null)
                throw new ArgumentNullException("PublicInterface.Get<IAssetDbImport>() is null");
        }
        // Decided by name and options alone: a deleted or renamed file is still one the folder watches.
        return _dbImport.IsSupportedMediaFile(fileName, options);
    }

    protected virtual bool ImportFile(string filename, bool alwaysUpdate, ref DbFileRecord newDbRecord)
    {
        // This has potential to affect relink and other long-running import activities
        if (Statistics.GetLastActivity(ActivityType.User) < USERACTIVITY_IMPORT_THRESHOLD_MS)
        {
            System.Threading.Thread.Sleep(USERACTIVITY_IMPORT_DELAY_MS);
        }

        ImportInfo info = new ImportInfo();
        // Duplicates are merged during import rather than creating a second record.
        info.MergeDuplicates = true;

        foreach (string contentDirecory in _contentDirectories)
        {
            // If file is in the content directory, mark it as factory asset
            if(!string.IsNullOrEmpty(contentDirecory) && filename.ToLower().StartsWith(contentDirecory))
            {
                info.IsFactoryAsset = true;
            }
        }

        bool ok = false;

        // We call LogError in AssetDbImport (if we are in the runtime that has GUI IErrorHandler implemented).
        // LogError ends up loading a WorkspaceServices.dll to build a text formatter.
        // While LogError itself runs asynchronously, it still takes control away from the Import thread
        // while WorkspaceServices.dll loads.
        // This happens every time we import a broken file (which happens with invalid image sequences),
        // thus resulting in a critical slow-down since each import thread may try to load WorkspaceServices as well.
        //
        // Since this is the part of Isis and has to be fixed, we just hold the lock on the import here.
        // This assumes that each instance of a watcher has its own instance of AssetDbImport, which is true as of
        // Sep 10, 2014, however, it is not a requirement.
        lock (this)
        {
            _dbImport.ImportStatusChanged += OnImportStatusChanged;
            // OnImportStatusChanged compares against this id and ignores status events raised on
            // any other thread.
            _importingThreadId = Thread.CurrentThread.ManagedThreadId;
            // The cache is consulted with false before importing and only updated with true after
            // a successful import. When the first call returns false, the file is not imported and
            // ok stays false.
            if (Caches.UpdateImportTimesCache(filename, false))
            {
                ok = _dbImport.ImportFile(filename, alwaysUpdate, info, ref newDbRecord);
            }
            // Detached before leaving the lock, so the next importer starts with exactly one
            // subscription of its own.
            _dbImport.ImportStatusChanged -= OnImportStatusChanged;

            if (ok)
            {
                Caches.UpdateImportTimesCache(filename, true);
            }
            else
            {
                // A failed or skipped import logs an info entry. With no IErrorHandler registered
                // this throws, and the exception goes to the watcher or timer thread that called
                // in.
                IErrorHandler errorHandler = PublicInterface.Get<IErrorHandler>();
                if (errorHandler == null)
                    throw new InvalidOperationException("IErrorHandler implementation is not found");
                errorHandler.LogInfo("Library", String.Format(StringTranslator.GetString("MediaBrowserBackEnd.dbImportFileDamagedStringDetail"), filename));
            }
        }

        return ok;
    }

    private void OnImportStatusChanged(object sender, ImportFileStatusEventArgs e)
    {
        // Only events from the thread that currently holds the import lock are forwarded.
        if (_importingThreadId != Thread.CurrentThread.ManagedThreadId)
            return;
        // Both transcode stages are reported to listeners as Removed for the record's path, or for
        // an empty string when there is no record.
        if (e.Stage == ImportFileStage.InitiatedTranscode || e.Stage == ImportFileStage.FinishedTranscode)
        {
            NotifyActivity(AssetWatcherActivity.Removed, e.Record != null ? e.Record.FullPath : "");
        }
    }
    #endregion

    public IDbObject GetSoundRecord(string path)
    {
        return _dbAccess.GetDbObject(new DbFileRecordKeyPattern(path));
    }
}
}
