using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public enum AssetWatcherStartupMode
    {
        Normal,
        ForceRebuild,
        InitMode,
        /// <summary>
        /// Started together with its parent: only the scan runs, no folder watchers are installed.
        /// </summary>
        OnParentStart,

        // Names the watchers use for the modes above.
        Quick = Normal,
        Rebuild = ForceRebuild,
        // A restart after the folder list, the mounted drives or the settings changed: every
        // folder is scanned again, as on a normal start.
        ScheduleScanAll = Normal,
        MountAndSettingsChanged = Normal,
    }

    public enum AssetWatcherActivity
    {
        ProcessingAsset,
        AssetAdded,
        AssetRemoved,
        AssetUpdated,
        WatcherStarted,
        InitialUpdateCompleted,
        Relinked,
        Scanned,
        Operational,
        DbWatchStart,
        DbWatchEnd,

        // Names the watchers use for the activities above.
        Started = WatcherStarted,
        Imported = AssetAdded,
        Removed = AssetRemoved,
        InitializationCompleted = InitialUpdateCompleted,
        InitCompleted = InitialUpdateCompleted,
        Processing = ProcessingAsset,

        // The effect watcher's update of the effect records is done (at start and after each
        // reload of the operators).
        CompleteRefreshActivity = InitialUpdateCompleted,
        EffectsRefreshed = InitialUpdateCompleted,
        Refreshed = InitialUpdateCompleted,
        // The db entry watcher has checked every record's file; with FoldersOffline some drives
        // holding them are missing.
        FolderWatcherStatusChanged = DbWatchEnd,
    }

    public enum AssetWatcherError
    {
        None,
        RootPathsMissing,
        Warning,

        // Names the callers use for the errors above.
        FoldersOffline = Warning,
    }

    /// <summary>
    /// Bit values, so a callback may OR a resolution with ApplyToAll.
    /// </summary>
    [Flags]
    public enum ConflictResolution
    {
        Unspecified = 0,
        OverrideDbEntry = 0x1,
        OverrideExternal = 0x2,
        NoChange = 0x4,
        /// <summary>
        /// 0x10 rather than 0x8, so it stays clear of the three resolution bits. Combined with one
        /// resolution, e.g. OverrideDbEntry | ApplyToAll = 0x11.
        /// </summary>
        ApplyToAll = 0x10,

        // Names the import uses for the values above.
        Default = Unspecified,
        AcceptExternal = OverrideDbEntry,
        AcceptDb = OverrideExternal,
        SaveResolution = ApplyToAll,
    }
    
    public class AssetWatcherActivityEventArgs : EventArgs
    {
        private IAssetWatcher _watcher;
        private AssetWatcherActivity _activity;
        private string _description;
        private AssetWatcherError _error;

        /// <summary>
        /// With this constructor Error stays at its default, AssetWatcherError.None.
        /// </summary>
        public AssetWatcherActivityEventArgs(IAssetWatcher source, AssetWatcherActivity activity, string description)
        {
            _watcher = source;
            _activity = activity;
            _description = description;
        }

        /// <summary>
        /// Chains to the three-argument constructor first, then sets the error.
        /// </summary>
        public AssetWatcherActivityEventArgs(IAssetWatcher source, AssetWatcherActivity activity, AssetWatcherError error, string description)
            : this(source, activity, description)
        {
            _error = error;
        }

        public IAssetWatcher Source
        {
            get { return _watcher; }
        }

        public AssetWatcherActivity Activity
        {
            get { return _activity; }
        }

        public AssetWatcherError Error
        {
            get { return _error; }
        }

        public string AssetDescription
        {
            get { return _description; }
        }
    }

    /// <summary>
    /// The Conflict callback provides the developer with the chance to intervene where existing records in a library are found by
    /// a watched folder.
    /// </summary>
    /// <param name="importer">The IAssetDbImport attached to library.</param>
    /// <param name="record">The matching record in the Asset library.</param>
    /// <param name="propertyName">Name of the property that failed to match.</param>
    /// <param name="externalValue">The value in the watched folder (as loaded from file).</param>
    /// <param name="storedDbValue">The matching value that has previously been saved to the library database.</param>
    /// <returns>Returns a ConflictResolution value.  Multiple ConflictResolution values can be combined by using the bitwise OR operation.</returns>
    public delegate ConflictResolution AssetWatcherConflictCallback(
        IAssetDbImport importer, DbRecord record,
        string propertyName, object externalValue, object storedDbValue);

    /// <summary>
    /// Keeps the set of attached watchers and starts and stops them together.
    /// </summary>
    public interface IAssetWatcherService : IPublicInterface
    {
        /// <summary>
        /// An event provided to receive notifications from IAssetWatchers that are attached.
        /// This can be used to display asset watcher status/process to the UI layer for
        /// feedback to users.
        /// </summary>
        event EventHandler<AssetWatcherActivityEventArgs> WatcherActivity;

        /// <summary>
        /// A delegate that can be used to handle conflict resolution when file data being imported from a watched folder conflicts
        /// properties that has previously been saved to the Libary's database.
        /// </summary>
        AssetWatcherConflictCallback ConflictCallback { get; set; }

        /// <summary>
        /// Clears all the attached AssetWatchers.
        /// </summary>
        void Clear();


        /// <summary>
        /// Attaches a IAssetWatcher to this watcher service which will be started when this service is 
        /// started and stopped when this service is stopped.
        /// </summary>
        /// <param name="watcher">The IAssetWatcher to attach.</param>
        void AddWatcher(IAssetWatcher watcher);

        /// <summary>
        /// Returns the number of attached AssetWatchers.
        /// </summary>
        /// <returns>Returns the number of attached AssetWatchers.</returns>
        int WatcherCount();

        /// <summary>
        /// An enumerator for retrieving all currently attached AssetWatchers one at a time.
        /// </summary>
        IEnumerable<IAssetWatcher> Watchers { get; }

        /// <summary>
        /// Removes the supplied IAssetWatcher from the service if present.
        /// </summary>
        /// <param name="watcher">The IAssetWatcher to be removed.</param>
        /// <returns>True - If the Watcher was found and successfuly removed.</returns>
        bool RemoveWatcher(IAssetWatcher watcher);

        /// <summary>
        /// Removes the IAssetWatcher at a given index, from the service if present.
        /// </summary>
        /// <param name="index">Specifies the IAssetWatcher to be removed.</param>
        /// <returns>True - If the Watcher was found and successfuly removed.</returns>
        bool RemoveWatcher(int index);

        /// <summary>
        /// Starts this watcher service and all that watchers attached to it.
        /// When all the watchers are started a thread is started in the background to monitor the watchers for file system events.
        /// </summary>
        /// <returns>True - If completed without error.</returns>
        bool Start();

        /// <summary>
        /// Used to start the watcher service requiring a Startup mode.
        /// </summary>
        /// <param name="mode">A value indicating the type of startup to require.
        /// Normal - Starts the service "catching up" any files from the folder(s) being watched.
        /// ForceRebuild - Starts the service performing "catch up", but additionally forcing the library to be rebuilt.
        /// InitMode - Starts the service without "catching up" (for example watching an event folder when no event is loaded).</param>
        /// <returns>True - If completed without error.</returns>
        bool Start(AssetWatcherStartupMode mode);

        /// <summary>
        /// Stops this watcher service and all that watchers attached to it.
        /// When all the watchers are stopped any background watcher thread is stopped.
        /// </summary>
        /// <returns>True - If completed without error.</returns>
        bool Stop();

        /// <summary>
        /// Closes all the databases and cleans up all attached watchers.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Indiciates if the watcher service is running i.e. the background thread is active.
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// Gets a single watcher from the Asset Watcher record based on the watcher name.
        /// </summary>
        /// <param name="name">The watcher name.</param>
        /// <returns>The watcher record instance.</returns>
        IAssetWatcher GetWatcherByName(string name);
    }
}
