/*
 * Keeps the asset database's effect records in step with the effect manager's operators. Start
 * maps operator categories to asset type ids, subscribes to the manager's events, decides whether
 * a full rebuild is needed and starts a background init thread. While the System prio group is
 * loading, change events are queued; the prio-group callback installs file system watchers and
 * then replays that queue. File events collect paths that a one-shot timer batches into directory
 * rescans on the manager. OnEffectManagerChanged builds one record per operator, reconciles its
 * preset sub-records, and writes each through DBAction, which compares modification times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Braveren.AppFramework;
using Braveren.TaltaNia.AssetDb;
using System.IO;
using OperatorSourceCategory = Braveren.TaltaNia.SourceCategories;

namespace Braveren.TaltaNia.AssetWatcherService
{
    /// <summary>
    /// The purpose of this class is managing IEffectManager
    /// .. and updating the Database (Asset DB) upon changes in effects. (Effect -> Table)
    /// </summary>
    public class EffectWatcher : IEffectWatcher
    {
		#region !! private member variables !!
		/// <summary>
		/// Count of suspension timers still running; the hold-off is restored only when it drops to
		/// zero, and it is changed with Interlocked because timer callbacks run on pool threads.
		/// </summary>
		private long _suspensionTimerCount;
		/// <summary>
		/// When true, Update schedules the batch after 1 ms instead of UpdateHoldOff.
		/// </summary>
		private bool SuspendHoldOff;
		/// <summary>
		/// One-shot batching timer, created lazily by the first Update call and re-armed by later
		/// events and by OnUpdateTimer.
		/// </summary>
		private System.Timers.Timer UpdateTimer;
        /// <summary>
        /// Besides running the init, this also gates OnUpdateTimer, which defers batches while the
        /// reference is null or the thread is alive.
        /// </summary>
        private System.Threading.Thread _InitializationThread;
        /// <summary>
        /// Computed in Start and read by ThreadedInit to choose between full re-enumeration and
        /// plain directory initialization.
        /// </summary>
        private Boolean _bInitForceRebuild;
        /// <summary>
        /// Set while OnUpdateTimer processes a batch; a tick arriving meanwhile only sets
        /// bReUpdate, and the running pass re-arms the timer when it finishes.
        /// </summary>
        private Boolean bUpdating;
        private Boolean bReUpdate;
      	/// <summary>
      	/// False only when the stored shutdown flag is false and the database holds no Title
      	/// records; a false value makes ThreadedInit re-enumerate.
      	/// </summary>
      	private Boolean _isShotDownProperly;
        /// <summary>
        /// Every shown access locks this list itself, since watchers are added from Start and the
        /// prio-group callback and cleared by Stop.
        /// </summary>
        private List<System.IO.FileSystemWatcher> _watchers = new List<System.IO.FileSystemWatcher>();
		/// <summary>
		/// Holds pending suspension timers; each is removed when it elapses.
		/// </summary>
		private List<System.Timers.Timer> _suspensionTimerList = new List<System.Timers.Timer>();
		/// <summary>
		/// Batch delay in milliseconds: 500 when debug output level 30 is active for this module,
		/// otherwise 30000.
		/// </summary>
		private readonly double UpdateHoldOff = Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(ARD_Module.AssetWatcher, 30) ? 500 : 30000;
		/// <summary>
		/// Full paths from file events, collected until the next timer tick; locked on itself by
		/// writer and reader.
		/// </summary>
		private List<String> UpdatePathes = new List<string>();
        /// <summary>
        /// Pairs a change action with its operator description so a change event can be queued and
        /// later replayed through OnEffectManagerChanged.
        /// </summary>
        private struct ActionAndDesc {
            public Braveren.TaltaNia.OperatorChangedAction action;
            public Braveren.TaltaNia.IOperatorTypeDescription desc;
            public ActionAndDesc(Braveren.TaltaNia.OperatorChangedAction Action, Braveren.TaltaNia.IOperatorTypeDescription Desc)
            {
                action = Action;
                desc = Desc;
            }
        }
        /// <summary>
        /// Queue of changes deferred during System prio group loading; created by ThreadedInit and
        /// set to null once a replay leaves it empty.
        /// </summary>
        private List<ActionAndDesc> _systempriochanges;
        /// <summary>
        /// True from ThreadedInit until the prio-group callback; while true and the queue exists,
        /// OnEffectManagerChanged only queues.
        /// </summary>
        private Boolean _systemprioinit;
		private IAssetWatcherDBAccess _dbAccess;
		private IEffectManager _effman;
        /// <summary>
        /// Filled in Start; categories absent here make MakeEffectAssetType return UInt32.MaxValue,
        /// and such operators are skipped.
        /// </summary>
        private Dictionary<OperatorCategory, UInt32> _assetTypeDict;

        // The status bits a preset takes over from its operator's record.
        private const DbRecordStatusFlags PresetStatusFlags = DbRecordStatusFlags.Available | DbRecordStatusFlags.FullyOnline
            | DbRecordStatusFlags.Visible | DbRecordStatusFlags.KnownFxType;

        /// <summary>
        /// Operator compared in MakeEffectTypeFlags; when it supports image sources it gets the
        /// ImageNotEfficient flag.
        /// </summary>
        private readonly OperatorId DreamGlowID = new OperatorId(new Guid("35E7CE00-4872-11d0-90C3-0000E8CE8250"), new Guid("2DC23B55-DCF2-4107-B7FE-6B30452AA741"), new Guid("2DC23B55-DCF2-4107-B7FE-6B30452AA741"));

        /// <summary>
        /// These names are registered in the constructor and looked up again in Start, so both
        /// places must use the same strings.
        /// </summary>
        string SoundStageID = "SoundStage";
        string SoundStageExtID = "SoundStageExtUi";

		/// <summary>
		/// Set true only by NotifyActivity for InitializationCompleted; Start, ReLoadEffects and
		/// ResetEffects clear it.
		/// </summary>
		private Boolean _isInitialUpdateCompleted;

        /// <summary>
        /// Replaced by its translation in the constructor when a translator exists; appended in
        /// brackets to the display name of operators that have an exclusive presenter.
        /// </summary>
        string NoPreset = "NoPreset";
        #endregion

        #region !! public methods !!
        /// <summary>
        /// Registers the two asset types before Start runs, because Start resolves their ids by
        /// name.
        /// </summary>
        public EffectWatcher()
        {
            Name = "EffectWatcher";

            Braveren.TaltaNia.AssetDb.IAssetTypeRegistry iATR = AppFramework.PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();
            iATR.RegisterAssetType(SoundStageID, Braveren.TaltaNia.AssetDb.AssetTypeOption.VisibleInDatabase | Braveren.TaltaNia.AssetDb.AssetTypeOption.InputBin);
            iATR.RegisterAssetType(SoundStageExtID, Braveren.TaltaNia.AssetDb.AssetTypeOption.VisibleInDatabase);

            AppFramework.IStringTranslator iST = AppFramework.PublicInterface.Get<AppFramework.IStringTranslator>();
            if (iST != null)
                NoPreset = iST.Translate(NoPreset, "Effect_");
        }

        /// <summary>
        /// Precondition: call before change events or fx-record updates arrive, since those paths
        /// use _dbAccess without a null check.
        /// </summary>
        public void Connect(IAssetWatcherDBAccess dbAccess)
        {
            _dbAccess = dbAccess;
        }
        #endregion

        #region !! public interface !!
        /// <summary>
        /// Order: build the category map, subscribe once to the manager, read and rewrite settings,
        /// decide on a rebuild, then either start a fresh init thread or only reinstall watchers.
        /// </summary>
        public void Start(AssetWatcherStartupMode startupMode)
        {
			Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.Start.\n");
			_isInitialUpdateCompleted = false;
            // A new dictionary on each call is needed because Dictionary.Add throws on a duplicate
            // key when Start runs again.
            _assetTypeDict = new Dictionary<OperatorCategory, UInt32>();
            IAssetTypeRegistry iATR = PublicInterface.Get<IAssetTypeRegistry>();
            _assetTypeDict.Add(OperatorCategory.Filter, iATR.GetTypeIdByName("Filter"));
            _assetTypeDict.Add(OperatorCategory.Transition, iATR.GetTypeIdByName("Transition"));
            _assetTypeDict.Add(OperatorCategory.Title, iATR.GetTypeIdByName("Title"));
            _assetTypeDict.Add(OperatorCategory.DVDMenu, iATR.GetTypeIdByName("DVDMenu"));
            _assetTypeDict.Add(OperatorCategory.Montage, iATR.GetTypeIdByName("Montage"));
            _assetTypeDict.Add(OperatorCategory.TitleLook, iATR.GetTypeIdByName("TitleLook"));
            _assetTypeDict.Add(OperatorCategory.TitleMotion, iATR.GetTypeIdByName("TitleMotion"));
            _assetTypeDict.Add(OperatorCategory.MenuButton, iATR.GetTypeIdByName("MenuButton"));
            _assetTypeDict.Add(OperatorCategory.SmartMovie, iATR.GetTypeIdByName("SmartMovie"));
            _assetTypeDict.Add(OperatorCategory.SoundStage, iATR.GetTypeIdByName(SoundStageID));
            _assetTypeDict.Add(OperatorCategory.SoundStageExtUi, iATR.GetTypeIdByName(SoundStageExtID));

            // Handlers are attached only while _effman is null, so a second Start does not
            // subscribe twice; Shutdown nulls _effman so a later Start subscribes again.
            if (_effman == null)
            {
				_effman = PublicInterface.Get<IEffectManager>();
				if (_effman == null)
				{
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.Start !!! No effect manager.\n");
					// An early return here skips the init thread, the IsUpdated4 write and the
					// Operational notification.
					return;
				}
                _effman.PostPrioGroupInitialized += new OperatorManagerPrioGroupInitializedHandler(OnEffectManagerPrioGroupInitialized);
                _effman.Changed += new OperatorManagerChangedEventHandler(OnEffectManagerChanged);
            }

            // The stored OEM flag defaults to true; when it differs from the current OEM mode it
            // is rewritten and, at the rebuild decision, forces a rebuild.
            Boolean oemmode = true;
            AppFramework.ISettings iSettings = AppFramework.PublicInterface.Get<AppFramework.ISettings>();
            oemmode = iSettings.ReadSettingBool("PluginManager", "OEM", true);
            if (oemmode != AssetOEMRestrictions.InOEMMode)
                iSettings.WriteSettingBool("PluginManager", "OEM", AssetOEMRestrictions.InOEMMode);

            // A false or missing IsUpdated4 forces a rebuild; Start sets it true near its end.
            Boolean isUpdated = iSettings.ReadSettingBool("UpdateEffectDB", "IsUpdated4", false);
			// The flag defaults to true and Start writes false right after reading it, so the next
			// Start reads false unless it is set true again in between.
			_isShotDownProperly = iSettings.ReadSettingBool("EffectWatcher", "WasShutdownProperly", true);
            if (!_isShotDownProperly)
            {
                // if no title in database -> there a serious problem with database -> rebuild......
                IAssetDbQuery iADbQ = PublicInterface.Get<IAssetDbQuery>();
                UInt32 TitleType = iATR.GetTypeIdByName("Title");
                // Example: if the Title type id is 7, the query is <SELECT FIELD="DataType"
                // CONDITION="EQU">7</SELECT>; any hit counts the database as usable.
                String query = String.Format("<SELECT FIELD=\"DataType\" CONDITION=\"EQU\">{0}</SELECT>", TitleType);
                List<UInt32> liste = iADbQ.Query(query);
                if ((liste != null) && (liste.Count > 0))
                    _isShotDownProperly = true;
            }
            iSettings.WriteSettingBool("EffectWatcher", "WasShutdownProperly", false);

            // Example: normal startup mode, unchanged OEM mode and IsUpdated4 true give no forced
            // rebuild.
            _bInitForceRebuild = (startupMode == AssetWatcherStartupMode.Rebuild) ||
            	(oemmode != AssetOEMRestrictions.InOEMMode) ||
            	(!isUpdated);

			// Without a forced rebuild and with an existing init thread, only the watchers are
			// reinstalled, and only when the System prio group is already initialized;
			// otherwise the prio group callback installs them.
			if ((_bInitForceRebuild) || (_InitializationThread == null))
			{
                // The thread copies the caller's apartment state and UI culture; SetApartmentState
                // has to come before Thread.Start, which throws otherwise.
                _InitializationThread = new System.Threading.Thread(this.ThreadedInit);
				_InitializationThread.Priority = System.Threading.ThreadPriority.Normal;
				_InitializationThread.IsBackground = true;
				_InitializationThread.Name = "EffectWatcher Init";
				_InitializationThread.SetApartmentState(System.Threading.Thread.CurrentThread.GetApartmentState());
				_InitializationThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
				_InitializationThread.Start();
			}
			else
			{
				// If the System group is not yet initialized, nothing is installed here and the
				// PostPrioGroupInitialized callback installs the watchers instead.
				if (_effman.IsPrioGroupInitialized(OperatorLoadingPriority.System))
				{
					lock (_watchers)
					{
						foreach (String directory in _effman.Directories)
						{
							// Each manager directory entry splits into a watched folder and a
							// filter; example: "C:\Fx\*.xml" watches "C:\Fx" with filter "*.xml".
							System.IO.FileSystemWatcher watcher = InstallFSWatcher(System.IO.Path.GetDirectoryName(directory), System.IO.Path.GetFileName(directory));
							if (watcher != null)
								_watchers.Add(watcher);
						}
					}
				}
			}
			iSettings.WriteSettingBool("UpdateEffectDB", "IsUpdated4", true);
			// Operational is raised while the init thread may still be running;
			// InitializationCompleted is raised by ThreadedInit.
			NotifyActivity(AssetWatcherActivity.Operational, "");
        }

        /// <summary>
        /// Starts another init pass using the rebuild and shutdown flags left by the last Start,
        /// and replaces the stored thread reference.
        /// </summary>
        public void ReLoadEffects()
        {
			_isInitialUpdateCompleted = false;
			_InitializationThread = new System.Threading.Thread(this.ThreadedInit);
			_InitializationThread.Priority = System.Threading.ThreadPriority.Normal;
			_InitializationThread.IsBackground = true;
			_InitializationThread.Name = "EffectWatcher Init";
			_InitializationThread.SetApartmentState(System.Threading.Thread.CurrentThread.GetApartmentState());
			_InitializationThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
			_InitializationThread.Start();
        }
		public Boolean IsInitialUpdateCompleted { get { return _isInitialUpdateCompleted; } }

		/// <summary>
		/// Removes every fx record from the database, then re-fetches and resets the effect
		/// manager.
		/// </summary>
		public void ResetEffects()
		{
			_isInitialUpdateCompleted = false;
			ResetDB();
			ResetRTManager();
		}

        /// <summary>
        /// Returns null when Connect has not been called.
        /// </summary>
        public IEnumerable<IDbObject> GetDbFxRecords()
        {
            if (_dbAccess == null)
                return null;
            return _dbAccess.GetDbObjects(new DbFxRecordKeyPattern());
        }

        /// <summary>
        /// A null record is ignored; any other record is passed straight to the database.
        /// </summary>
        public void UpdateDbFxRecord(DbRecord fxRecord)
        {
            if (fxRecord == null)
                return;
            _dbAccess.UpdateRecord(fxRecord);
        }

        /// <summary>
        /// Only disposes the watchers; event subscriptions and any running init thread stay until
        /// Shutdown.
        /// </summary>
        public void Stop()
        {
            StopWatchers();
        }

        /// <summary>
        /// Stops watchers, aborts a live init thread, then detaches the handlers; the new delegate
        /// instances still detach because delegate equality compares target and method.
        /// </summary>
        public void Shutdown()
        {
			Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.Shutdown.\n");
			Stop();
			if (_InitializationThread != null && _InitializationThread.IsAlive)
			{
				_InitializationThread.Abort();
				Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.Shutdown. !!! Killing initialization thread !!!\n");
			}
			if (_effman != null)
			{
				_effman.PostPrioGroupInitialized -= new OperatorManagerPrioGroupInitializedHandler(OnEffectManagerPrioGroupInitialized);
				_effman.Changed -= new OperatorManagerChangedEventHandler(OnEffectManagerChanged);
			}
			_effman = null;
        }

        public void Remove()
        {
        	Stop();
        }
#endregion

		#region !! directory watcher !!
		/// <summary>
		/// Disposes each watcher and empties the list under its lock, so no install can interleave.
		/// </summary>
		private void StopWatchers()
		{
			lock (_watchers)
			{
				foreach (System.IO.FileSystemWatcher watcher in _watchers)
				{
					StopWatcher(watcher);
				}
				_watchers.Clear();
			}
		}

		/// <summary>
		/// Returns null when the folder does not exist or setup throws; callers add only non-null
		/// watchers.
		/// </summary>
		private System.IO.FileSystemWatcher InstallFSWatcher(String folder, String files)
		{
			Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.InstallFSWatcher(" + folder + " " + files + ").\n");
			System.IO.FileSystemWatcher watcher = null;
			if (!System.IO.Directory.Exists(folder))
			{
				Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, String.Format("EffectWatcher.InstallFSWatcher: invalid path: {0}\n", folder));
				return null;
			}

			try
			{
				watcher = new System.IO.FileSystemWatcher();
				watcher.Path = folder;
				// FileName covers creation and deletion of files, LastWrite produces Changed
				// events; all three go to OnFSChanged.
				watcher.NotifyFilter = System.IO.NotifyFilters.FileName | System.IO.NotifyFilters.LastWrite;
				watcher.Filter = files;
				watcher.Created += new FileSystemEventHandler(OnFSChanged);
				watcher.Deleted += new FileSystemEventHandler(OnFSChanged);
				watcher.Changed += new FileSystemEventHandler(OnFSChanged);
                // Subdirectories are included, so the filter applies across the whole tree below
                // the folder.
                watcher.IncludeSubdirectories = true;
                // Raising is enabled last so the handlers are attached before the first event.
                watcher.EnableRaisingEvents = true;
			}
			catch (Exception ex)
			{
				Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.InstallFSWatcher: caught exception" + ex.Message + "\n");
				return null;
			}

			return watcher;
		}

		private void StopWatcher(System.IO.FileSystemWatcher watcher)
		{
			if (watcher == null)
				return;

			watcher.EnableRaisingEvents = false;
			watcher.Dispose();
			watcher = null;
		}

		/// <summary>
		/// Only queues the full path; the rescan happens later in OnUpdateTimer.
		/// </summary>
		private void OnFSChanged(object sender, FileSystemEventArgs e)
		{
			Update(e.FullPath);
		}
		#endregion

		#region !! holdoff topic !!
		/// <summary>
		/// Each call starts its own one-shot timer and increments the count; batches use the 1 ms
		/// delay until the last timer ends. Example: calls with 2000 and 5000 ms give count 2,
		/// which drops to 1 at 2000 ms and to 0 at 5000 ms, restoring the hold-off.
		/// </summary>
		public void SuspendWatcherHoldoff(UInt32 suspensionTimeInMilliseconds)
		{
			System.Timers.Timer localTimer = new System.Timers.Timer();
			localTimer.AutoReset = false;
			localTimer.Interval = suspensionTimeInMilliseconds;
			localTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnSuspensionTimer);
			if (_suspensionTimerList != null)
			{
				lock (_suspensionTimerList)
				{
					_suspensionTimerList.Add(localTimer);
				}
			}
			// SetHoldOff(false) sets SuspendHoldOff to true.
			SetHoldOff(false);
			System.Threading.Interlocked.Increment(ref _suspensionTimerCount);
			localTimer.Start();
		}

		private void OnSuspensionTimer(Object source, System.Timers.ElapsedEventArgs e)
		{
			if (System.Threading.Interlocked.Decrement(ref _suspensionTimerCount) == 0)
				SetHoldOff(true);

			if (_suspensionTimerList != null)
			{
				lock (_suspensionTimerList)
				{
					for (int i = 0; i < _suspensionTimerList.Count; i++)
					{
						// Timer does not override Equals, so this matches the elapsed timer by
						// reference.
						if (_suspensionTimerList[i].Equals(source))
						{
							_suspensionTimerList.RemoveAt(i);
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// The meaning is inverted: enable true restores the normal delay, false suspends it.
		/// </summary>
		private void SetHoldOff(Boolean enable)
		{
			SuspendHoldOff = !enable;
		}

		/// <summary>
		/// Each event adds its path and re-arms the shared timer, so paths arriving before the tick
		/// are handled in one batch.
		/// </summary>
		private void Update(String path)
		{
			lock (UpdatePathes)
			{
				Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.Update " + path + ".\n");
				UpdatePathes.Add(path);
				if (UpdateTimer == null)
				{
					UpdateTimer = new System.Timers.Timer();
					UpdateTimer.AutoReset = false;
					UpdateTimer.Interval = UpdateHoldOff;
					UpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnUpdateTimer);
				}
				if (UpdateTimer != null)
				{
					// The delay is chosen per event: 1 ms while suspended, otherwise UpdateHoldOff
					// (500 or 30000 ms).
					if (SuspendHoldOff)
						UpdateTimer.Interval = 1;
					else
						UpdateTimer.Interval = UpdateHoldOff;
				}
				UpdateTimer.Start();
			}
		}

		private void OnUpdateTimer(Object source, System.Timers.ElapsedEventArgs e)
		{
			Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.OnUpdateTimer.\n");
			// Only one batch runs at a time; a tick arriving mid-run is remembered and leads to
			// one more tick after the run.
			if (bUpdating)
			{
				bReUpdate = true;
				return;
			}
			// With no init thread yet or one still running, the timer is re-armed and the
			// collected paths stay queued.
			if (_InitializationThread == null || _InitializationThread.IsAlive)
			{
				Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.OnUpdateTimer already in update run -> restarting.\n");
				UpdateTimer.Start();
				return;
			}
			bUpdating = true;
			bReUpdate = false;
			List<String> directories = new List<String>();
			lock (UpdatePathes)
			{
				if (UpdatePathes.Count == 0)
				{
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.OnUpdateTimer UpdatePathes empty -> exit.\n");
					bUpdating = false;
					return;
				}
				for (Int32 idx = 0; idx < UpdatePathes.Count; idx++)
				{
					// Reduces each path to its directory, with a trailing backslash, upper-cased;
					// "c:\fx\a.xml" and "C:\FX\b.xml" both become "C:\FX\", so one rescan serves
					// both.
					String dir = Path.GetDirectoryName(UpdatePathes[idx]) + "\\";
					dir = dir.ToUpper();
					if (!directories.Contains(dir))
					{
						Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.OnUpdateTimer add UpdatePathes " + dir + ".\n");
						directories.Add(dir);
					}
				}
				UpdatePathes.Clear();
			}
			// For each pair, the entry that contains the other as a substring is blanked, leaving
			// the parent: with "C:\FX\" and "C:\FX\SUB\" the second becomes "". The trailing
			// backslash keeps "C:\FX\" from matching "C:\FX2\".
			for (Int32 index1 = 0; index1 < directories.Count; index1++)
			{
				for (Int32 index2 = index1 + 1; index2 < directories.Count; index2++)
				{
					if (directories[index1] != "" &&
						directories[index2].Contains(directories[index1]))
						directories[index2] = "";
					else if (directories[index2] != "" &&
						directories[index1].Contains(directories[index2]))
					{
						directories[index1] = "";
						break;
					}
				}
			}
            for (Int32 idx = 0; idx < directories.Count; idx++)
            {
                if (directories[idx] != "")
                {
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.OnUpdateTimer calling effect manager with " + directories[idx] + ".\n");
                    _effman.UpdateDirectory(directories[idx]);
                }
            }
			// bReUpdate is read before bUpdating is cleared, so a tick that arrived during the run
			// re-arms the timer.
			Boolean again = bReUpdate;
			bUpdating = false;
			Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.OnUpdateTimer finished.\n");
			if (again)
				UpdateTimer.Start();
		}
		#endregion


		/// <summary>
		/// Init Thread. Runs in the background so that Start returns as fast as possible.
		/// </summary>
		private void ThreadedInit()
		{
			// The queue is created and queuing switched on before the manager initializes, so
			// changes raised during initialization are held until the prio-group callback.
			_systempriochanges = new List<ActionAndDesc>();
			_systemprioinit = true;
			if ((_bInitForceRebuild) || (!_isShotDownProperly))
			{
				// A rebuild re-fetches and resets the manager and then re-enumerates all
				// operators, which produces fresh change events; otherwise only directories are
				// initialized.
				ResetRTManager();
				_effman.InitializeDirectories(_effman.Directories);
				_effman.ReEnumerateOperators();
			}
			else
			{
				_effman.InitializeDirectories(_effman.Directories);
			}
            NotifyActivity(AssetWatcherActivity.InitializationCompleted, "");
		}

		/// <summary>
		/// A prio group has been initialized. Installs the file system watchers and replays the queued changes.
		/// </summary>
		private void OnEffectManagerPrioGroupInitialized(Object sender, OperatorLoadingPriority prio, List<string> directories, ref Boolean bContinue)
		{
			// Installs one watcher per reported directory with the same folder/filter split as
			// Start, then replays the queue; bContinue is left unchanged.
			Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.OnEffectManagerInitialized.\n");
			// install filesystem watcher
			lock (_watchers)
			{
				foreach (String directory in directories)
				{
					System.IO.FileSystemWatcher watcher = InstallFSWatcher(System.IO.Path.GetDirectoryName(directory), System.IO.Path.GetFileName(directory));
					if (watcher != null)
						_watchers.Add(watcher);
				}
			}
			// Queuing ends here; the queued changes are then replayed and the list is dropped once
			// empty so later changes are handled directly.
			_systemprioinit = false;
			if (_systempriochanges != null && !_systemprioinit)
			{
				// The count is taken first: a replayed change can append itself again when
				// IRecordConfigHelper is missing, and those entries survive RemoveRange, keeping
				// the list non-null.
				int count = _systempriochanges.Count;
				for (int i = 0; i < count; i++)
				{
					OnEffectManagerChanged(sender, _systempriochanges[i].action, _systempriochanges[i].desc);
				}
				_systempriochanges.RemoveRange(0, count);
				if (_systempriochanges.Count == 0)
					_systempriochanges = null;
			}
		}

		/// <summary>
		/// Removes each DbFxRecord by a key built from its engine, effect and UI GUIDs; other
		/// record kinds are skipped.
		/// </summary>
		private void ResetDB()
		{
			Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.resetDB.\n");
			if (_dbAccess == null)
				return;
			IEnumerable<IDbObject> en = _dbAccess.GetDbObjects(new DbFxRecordKeyPattern());
			if (en == null)
				return;

			foreach(IDbObject i in en)
			{
            	if ((i != null) &&
					(i.Record is DbFxRecord))
            	{
            		DbFxRecord fx = (i.Record as DbFxRecord);
                	_dbAccess.RemoveRecord(new DbFxRecordKeyPattern(fx.EngineGuid, fx.EffectGuid, fx.UIGuid));
            	}
            }
		}

		/// <summary>
		/// Replaces _effman with a fresh lookup, so a failed lookup leaves _effman null.
		/// </summary>
		private void ResetRTManager()
		{
			_effman = PublicInterface.Get<IEffectManager>();
			if (_effman == null)
			{
				Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.ResetDB !!! No effect manager.\n");
				return;
			}
			_effman.Reset();
		}

		/// <summary>
		/// Montage records get their group prefixed with the translated themes label; example:
		/// group "Travel" becomes "&lt;themes label&gt;/Travel".
		/// </summary>
		private void ModifyRecord(ref DbFxRecord record, IOperatorTypeDescription iEDT)
		{
			if (iEDT.Category == OperatorCategory.Montage)
				record.DisplayGroupName = AppFramework.WPF.StringTranslator.GetString("effectThemes") + "/" + record.DisplayGroupName;
		}
		
		private void OnEffectManagerChanged(Object sender, Braveren.TaltaNia.OperatorChangedAction action, Braveren.TaltaNia.IOperatorTypeDescription iEDT)
		{
			// During System prio group loading the change is only queued and replayed later by the
			// prio-group callback.
			if (_systempriochanges != null && _systemprioinit)
				{
				_systempriochanges.Add(new ActionAndDesc(action, iEDT));
				return;
			}

			// ResetAll removes all fx records and builds no record.
			if (action == Braveren.TaltaNia.OperatorChangedAction.ResetAll)
			{
				ResetDB();
				return;
			}
			
			// For Delete, AssetType stays 0 and a bare record is built, since the delete path uses
			// only the stored record's Id and this display name.
			UInt32 AssetType = 0;
			DbFxRecord fxRecord;
			Boolean bInternal = false;
			if (action != Braveren.TaltaNia.OperatorChangedAction.Delete)
			{
	            // Only operators with an empty host or host "Studio" are recorded.
	            if ((iEDT.Host != "") && (iEDT.Host != "Studio"))
	            {
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.OnEffectManagerChanged " + iEDT.name + " Wrong host (" + iEDT.Host + ") -> skipped.\n");
	                return;
	            }
				AssetType = MakeEffectAssetType(iEDT);
				if (AssetType == UInt32.MaxValue)
				{
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.OnEffectManagerChanged " + iEDT.name + " unknown asset type (" + iEDT.Category + ") -> skipped.\n");
					return;
				}
				Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.OnEffectManagerChanged " + iEDT.name + " " + action.ToString() + ".\n");
				fxRecord = new DbFxRecord(AssetType, iEDT.ID.Engine, iEDT.ID.Operator, iEDT.ID.UI, iEDT.name);
				fxRecord.DisplayGroupName = iEDT.group;
				// Semicolons in the group become slashes; example: "Video;Blur" becomes
				// "Video/Blur".
				fxRecord.DisplayGroupName = fxRecord.DisplayGroupName.Replace(';', '/');

				// NewBlue Audio Hack
				char[] delimiters = new char[] {'/', '\\'}; 
				// The XML path is split on both slash kinds and its third- and second-to-last
				// segments are compared; for "a/b/c.xml" these are "a" and "b".
				String[] directories = iEDT.XMLPath.Split(delimiters);
				if (directories.Length>=3 && directories[directories.Length - 3]=="SystemAudio" && directories[directories.Length - 2]=="NewBlueFX")
					fxRecord.DisplayGroupName = "NewBlue Audio Effects";

				ModifyRecord(ref fxRecord, iEDT);
				fxRecord.DisplayOrder = iEDT.order;
				fxRecord.TypeFlags = MakeEffectTypeFlags(iEDT);
				fxRecord.ModificationTime = iEDT.TimeStamp;
				fxRecord.CreationTime = iEDT.CreationTime;
				// An unnamed operator becomes an invisible placeholder, and bInternal makes its
				// presets invisible too.
				if (String.IsNullOrEmpty(iEDT.name))
				{
					fxRecord.StatusFlags |= DbRecordStatusFlags.Invisible;
					fxRecord.DisplayName = "internal operator";
					bInternal = true;
				}
				// Without an exclusive presenter the record's user data is write-protected; with
				// one, the translated NoPreset text is appended, e.g. "Blur" becomes "Blur
				// (<NoPreset>)".
				if (String.IsNullOrEmpty(iEDT.ExclusivePresenterName))
				{
					fxRecord.StatusFlags |= DbRecordStatusFlags.UserDataWriteProtected;
				}
				else
				{
					fxRecord.DisplayName += " (" + NoPreset + ")";
				}
				foreach(String tag in iEDT.SystemTags)
				{
				    fxRecord.GetSystemTagList(SystemTagsClass.SysCollection).Add(tag);
				}
				if (_effman != null && _effman.IsLocked(iEDT.ID))
				{
		            fxRecord.StatusFlags |= DbRecordStatusFlags.OperatorLocked;
				}
				// An operator the effect manager hands out is present and usable; a named one is
				// listed, and one of a known usage is a known effect type. Its presets take these over.
				fxRecord.StatusFlags |= DbRecordStatusFlags.Available | DbRecordStatusFlags.FullyOnline;
				if (!bInternal)
				{
					fxRecord.StatusFlags |= DbRecordStatusFlags.Visible;
				}
				// KnownFxType is set only when MakeEffectTypeFlags mapped the usage to Transition,
				// Single or Multi.
				if ((fxRecord.TypeFlags & (DbEffectTypeFlags.Transition | DbEffectTypeFlags.Single | DbEffectTypeFlags.Multi)) != 0)
				{
					fxRecord.StatusFlags |= DbRecordStatusFlags.KnownFxType;
				}

				// Without IRecordConfigHelper, the change is queued again for replay while the
				// queue exists; once the queue is gone the record continues without it.
				IRecordConfigHelper iRCH = PublicInterface.Get<IRecordConfigHelper>();
				if (iRCH == null && _systempriochanges != null)
				{
					// Workaround: insert effect later.
					_systempriochanges.Add(new ActionAndDesc(action, iEDT));
					return;
				}
				else
				{
					if (iRCH != null)
						iRCH.UpdateRecord(fxRecord);
				}
			}
			else
			{
				fxRecord = new DbFxRecord(AssetType, iEDT.ID.Engine, iEDT.ID.Operator, iEDT.ID.UI, iEDT.name);
			}

			// OEM-restricted operators are not written; Delete skips this check so such records
			// can still be removed.
			if (action != Braveren.TaltaNia.OperatorChangedAction.Delete)
			{
				if (AssetOEMRestrictions.OperatorIsOEMRestricted(new OperatorId(iEDT.ID.Engine, iEDT.ID.Operator, iEDT.ID.UI)))
					return;
			}

			IDbObject iDBObj = _dbAccess.GetDbObject(new DbFxRecordKeyPattern(iEDT.ID.Engine, iEDT.ID.Operator, iEDT.ID.UI));
			
			// When DBAction writes nothing (stored record newer or missing for delete), the
			// presets are not touched.
			if (!DBAction(iDBObj, fxRecord, action))
				return;

			// After adding a new record, the stored object is read again because its Guid is
			// needed as parent of new sub-records.
			if (iDBObj == null)
			{
				iDBObj = _dbAccess.GetDbObject(new DbFxRecordKeyPattern(iEDT.ID.Engine, iEDT.ID.Operator, iEDT.ID.UI));
				if (iDBObj == null)
					return;
			}
			
			IList<IOperatorPreset> presetList = null;
			IOperatorEditorDescription descr = _effman.GetEditorDescription(iEDT.ID);
			if (descr != null && descr.IsValid && !descr.IsEmpty)
				presetList = descr.Presets;
			// With no valid editor description, the empty list makes the first pass below delete
			// every existing sub-record, except for the two SoundStage categories.
			if (presetList == null)
				presetList = new List<IOperatorPreset>();	// Workaround to remove not onloadable presets also.
				
			// First pass: update or drop the sub-records already stored for this operator.
			IEnumerable<Braveren.TaltaNia.AssetDb.IDbObject> subDbObjList = _dbAccess.GetSubDbObjects(iDBObj);
			foreach (IDbObject subObj in subDbObjList)
			{
				DbSubRecord subRecord = subObj.Record as DbSubRecord;
				IOperatorPreset preset = null;
				
				// search for the preset in the preset list which fits to the dbSubRecord
				foreach (IOperatorPreset item in presetList)
				{
				    // SubIdPath[0] holds the preset ID, as set when sub-records are created in the
				    // second pass.
				    if (subRecord.SubIdPath[0] == item.PresetID)
					{
						preset = item;
						break;
					}
				}

				if (preset == null)
				{
					// this is an lost sub record -> trash it.
					// exception: internal operator of "Soundstage" and "Soundstage-Ext":
					// they doesn't have presets
					if (iEDT.Category == OperatorCategory.SoundStage || iEDT.Category == OperatorCategory.SoundStageExtUi)
					{
						// keep the sub record as it is
						continue;
					}
					else
					{
						// all other operators (except the Soundstages):
						DBAction(subObj, subRecord, Braveren.TaltaNia.OperatorChangedAction.Delete);
						continue;
					}
				}
				
				// Example for operator "Blur" and preset "Soft": exclusive presenter gives "Blur",
				// ForceName gives "Soft", otherwise "Blur (Soft)".
				if (iEDT.ExclusivePresenterName == preset.PresetName)
				{
					subRecord.StatusFlags |= DbRecordStatusFlags.UserDataWriteProtected;
					subRecord.DisplayName = preset.ForceName ? preset.PresetName : iEDT.name;
				}
				else
				{
					subRecord.DisplayName = preset.ForceName ? preset.PresetName : iEDT.name + " (" + preset.PresetName + ")";
				}
				subRecord.DisplayGroupName = preset.Group;
				subRecord.ModificationTime = iEDT.TimeStamp;
				subRecord.CreationTime = iEDT.CreationTime;
				if (bInternal)
				{
					subRecord.StatusFlags |= DbRecordStatusFlags.Invisible;
				}
				// Only the bits in PresetStatusFlags are taken over from the operator record.
				subRecord.StatusFlags |= fxRecord.StatusFlags & PresetStatusFlags;
				foreach(String tag in iEDT.SystemTags)
				{
				    subRecord.GetSystemTagList(SystemTagsClass.SysCollection).Add(tag);
				}
				// The sub-record is written with the operator's action, so Add and Update apply
				// the same modification-time comparison as for the operator.
				DBAction(subObj, subRecord, action);
			}

			// now the new ones.
			subDbObjList = _dbAccess.GetSubDbObjects(iDBObj);
			// Second pass: create a sub-record for each preset that has none yet.
			foreach (IOperatorPreset preset in presetList)
			{
				IOperatorPreset searchResult = null;

				// search for the preset in the preset list which fits to the dbSubRecord
				foreach (IDbObject subObj in subDbObjList)
				{
					if ((subObj.Record as DbSubRecord).SubIdPath[0] == preset.PresetID)
					{
						searchResult = preset;
						break;
					}
				}

				// in case no dbsubrecord equal to the current preset was found. create one.
				if (searchResult == null)
				{
					// The new sub-record is parented to the stored operator record's Guid, with a
					// path holding only the preset ID.
					DbSubRecord dbSubRecord = new DbSubRecord(fxRecord.AssetType, iDBObj.Record.Guid, new int[] { preset.PresetID });
					if (iEDT.ExclusivePresenterName == preset.PresetName)
					{
						dbSubRecord.StatusFlags |= DbRecordStatusFlags.UserDataWriteProtected;
						dbSubRecord.DisplayName = preset.ForceName ? preset.PresetName : iEDT.name;
					}
					else
					{
						dbSubRecord.DisplayName = preset.ForceName ? preset.PresetName : iEDT.name + " (" + preset.PresetName + ")";
					}
					dbSubRecord.DisplayGroupName = preset.Group;
					dbSubRecord.ModificationTime = iEDT.TimeStamp;
					dbSubRecord.CreationTime = iEDT.CreationTime;
					if (bInternal)
					{
						dbSubRecord.StatusFlags |= DbRecordStatusFlags.Invisible;
					}
					dbSubRecord.StatusFlags |= fxRecord.StatusFlags & PresetStatusFlags;
					// OperatorLocked is carried over here for newly created sub-records.
					if ((fxRecord.StatusFlags & DbRecordStatusFlags.OperatorLocked) == DbRecordStatusFlags.OperatorLocked)
					{
						dbSubRecord.StatusFlags |= DbRecordStatusFlags.OperatorLocked;
					}
					foreach(String tag in iEDT.SystemTags)
					{
					    dbSubRecord.GetSystemTagList(SystemTagsClass.SysCollection).Add(tag);
					}
					// A null object makes DBAction take the add branch and insert the sub-record.
					DBAction(null, dbSubRecord, Braveren.TaltaNia.OperatorChangedAction.Add);
				}
			}
		}

		/// <summary>
		/// Usage gives at most one of Transition, Single or Multi, and source categories add the
		/// audio and image bits; example: Single with Audio and Image gives Single | AllTypesAudio
		/// | AllTypesImage.
		/// </summary>
		private DbEffectTypeFlags MakeEffectTypeFlags(Braveren.TaltaNia.IOperatorTypeDescription iEDT)
		{
			DbEffectTypeFlags flags = DbEffectTypeFlags.None;
			switch (iEDT.Usage)
			{
			case OperatorUsage.Transition:
				flags = DbEffectTypeFlags.Transition;
				break;
			case OperatorUsage.Single:
				flags = DbEffectTypeFlags.Single;
				break;
			case OperatorUsage.Multi:
				flags = DbEffectTypeFlags.Multi;
				break;
			}
			flags |= (((iEDT.SupportedSourceCategories & OperatorSourceCategory.Audio) == OperatorSourceCategory.Audio) ? DbEffectTypeFlags.AllTypesAudio : DbEffectTypeFlags.None) |
				(((iEDT.SupportedSourceCategories & OperatorSourceCategory.Image) == OperatorSourceCategory.Image) ? DbEffectTypeFlags.AllTypesImage : DbEffectTypeFlags.None);

            if (((iEDT.SupportedSourceCategories & OperatorSourceCategory.Image) == OperatorSourceCategory.Image) 
                && (iEDT.ID == DreamGlowID))
                flags |= DbEffectTypeFlags.ImageNotEfficient;

			return flags;
		}

		/// <summary>
		/// UInt32.MaxValue signals an unmapped category; OnEffectManagerChanged skips such
		/// operators.
		/// </summary>
		private UInt32 MakeEffectAssetType(Braveren.TaltaNia.IOperatorTypeDescription iEDT)
		{
			if (_assetTypeDict.ContainsKey(iEDT.Category))
				return _assetTypeDict[iEDT.Category];
			return UInt32.MaxValue;
		}

		/// <summary>
		/// Returns true when the database was written and false when the action was skipped; the
		/// caller stops processing presets on false.
		/// </summary>
		private Boolean DBAction(IDbObject iDBObj, DbRecord fxRecord, Braveren.TaltaNia.OperatorChangedAction Action)
		{
			switch (Action)
			{
			case Braveren.TaltaNia.OperatorChangedAction.Add:
				if (iDBObj != null)
				{
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.DBAction Add " + fxRecord.DisplayName + " already exists");
					// Only a strictly later incoming time overwrites; the stored Guid and Id are
					// kept so the update replaces the existing row, and equal times skip.
					if (fxRecord.ModificationTime > iDBObj.Record.ModificationTime)
					{
						Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, " and is older -> update.\n");
						fxRecord.Guid = iDBObj.Record.Guid;
						fxRecord.Id = iDBObj.Record.Id;
						fxRecord.StatusFlags |= DbRecordStatusFlags.LocalUri;
						_dbAccess.UpdateRecord(fxRecord);
					}
					else
					{
						Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, " and is newer -> skip.\n");
						return false;
					}
				}
				else
				{
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.DBAction Add " + fxRecord.DisplayName + " .\n");
					fxRecord.StatusFlags |= DbRecordStatusFlags.LocalUri;
					_dbAccess.AddRecord(fxRecord);
				}
				break;
			case Braveren.TaltaNia.OperatorChangedAction.Update:
				if (iDBObj == null)
				{
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.DBAction Update " + fxRecord.DisplayName + " is missing -> Add.\n");
					// A missing record on Update is added as is, without the LocalUri bit that the
					// Add branch sets.
					_dbAccess.AddRecord(fxRecord);
				}
				else if (fxRecord.ModificationTime > iDBObj.Record.ModificationTime)
				{
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.DBAction Update " + fxRecord.DisplayName + ".\n");
					fxRecord.Guid = iDBObj.Record.Guid;
					fxRecord.Id = iDBObj.Record.Id;
					fxRecord.StatusFlags |= DbRecordStatusFlags.LocalUri;
					_dbAccess.UpdateRecord(fxRecord);
				}
				else
				{
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.DBAction Update " + fxRecord.DisplayName + " is newer -> Skip.\n");
					return false;
				}
				break;
			case Braveren.TaltaNia.OperatorChangedAction.Delete:
				if (iDBObj != null)
				{
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.DBAction Delete " + fxRecord.DisplayName + ".\n");
					// Removal uses the stored record's Id, not the passed record.
					_dbAccess.RemoveRecord(iDBObj.Record.Id);
				}
				else
				{
					Braveren.AppFramework.ResDebug.wPrintf(ARD_Module.AssetWatcher, 20, "EffectWatcher.DBAction Delete " + fxRecord.DisplayName + " is missing -> Skip.\n");
					return false;
				}
				break;
			}
			return true;
		}
		#region !! events and properties !!

		/// <summary>
		/// Raised on whichever thread calls NotifyActivity; InitializationCompleted comes from the
		/// init thread.
		/// </summary>
		public event EventHandler<AssetWatcherActivityEventArgs> Activity;
		public String Name { get; set; }

		void NotifyActivity(AssetWatcherActivity a, String description)
		{
			// The completion flag is set before subscribers are notified, so handlers already see
			// IsInitialUpdateCompleted as true.
			if (a == AssetWatcherActivity.InitializationCompleted)
				_isInitialUpdateCompleted = true;
			if (Activity != null)
				Activity(this, new AssetWatcherActivityEventArgs(this, a, description));
		}

		#endregion
	}
}
