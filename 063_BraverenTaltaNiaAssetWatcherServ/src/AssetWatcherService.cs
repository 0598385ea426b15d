/*
 * Holds the set of asset watchers and drives their lifecycle against the asset database. Start
 * records the startup mode and waits for the database to run, acting at once or on its DbStarted
 * event. It then launches a background thread that starts each watcher under _startStopLock and
 * marks the service running. Stop takes the same lock to stop the watchers and clear that mark.
 * The watcher list is copy-on-write: additions and removals build a new list and swap the
 * reference, so enumerations already under way keep their snapshot.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BraverenServices=Braveren.TaltaNia;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetWatcherService
{
    class AssetWatcherService : IAssetWatcherService
    {

        #region IAssetWatcherService Members

        #region Shutdown
        public void Shutdown()
        {
            ResDebug.wPrintf(6u, 20u, "AssetWatcherService.Shutdown()\n");

            // An exception from one watcher is logged and does not keep the rest from shutting
            // down.
            foreach (IAssetWatcher watcher in _watchers)
            {
                try
                {
                    watcher.Shutdown();
                }
                catch (Exception)
                {
                    ResDebug.wPrintf(6u, 20u, "AssetWatcherService.Shutdown(): watcher shutdown failed\n");
                }
            }
        }
        #endregion

        #region Start

        private bool _isRunning = false;
        public bool Start()
        {
            return Start(AssetWatcherStartupMode.Quick);
        }

        public bool Start(AssetWatcherStartupMode mode)
        {
            ResDebug.wPrintf(6u, 20u, "AssetWatcherService.Start(" + mode.ToString() + "\n");

            // IsRunning is set by the startup thread, not here, so this check passes only after a
            // completed startup pass.
            if (IsRunning)
            {
                return true;
            }

            _startupMode = mode;

            // Subscribing first means a database that starts after the IsDbRunning check still
            // triggers startup.
            _dbAccess.DbStarted += new EventHandler(OnDbStarted);

            if (_dbAccess.IsDbRunning)
            {
                StartServiceThread();
            }

            // True is returned even when startup is still waiting for the database.
            return true;
        }


        #endregion start

        #region Stop
        public bool Stop()
        {
            ResDebug.wPrintf(6u, 20u, "AssetWatcherService.Stop()\n");

            // The shared lock makes Stop wait for any startup pass in progress, so no watcher is
            // stopped while others are still being started.
            lock (_startStopLock)
            {
                foreach (IAssetWatcher watcher in _watchers)
                {
                    try
                    {
                        watcher.Stop();
                    }
                    catch (Exception)
                    {
                        ResDebug.wPrintf(6u, 20u, "AssetWatcherService.Stop(): watcher Stop() failed\n");
                    }
                }

                _isRunning = false;
            }

            // Unsubscribing keeps a later database start from restarting the watchers after an
            // explicit Stop.
            _dbAccess.DbStarted -= new EventHandler(OnDbStarted);

            return true;
        }
        #endregion

        #region Clear
        public void Clear()
        {
            if (_isRunning)
            {
                Stop();
            }

            // The empty list is installed before watchers are removed, so readers already see no
            // watchers while Remove runs.
            List<IAssetWatcher> tmp = _watchers;
            _watchers = new List<IAssetWatcher>();

            foreach (IAssetWatcher watcher in tmp)
            {
                watcher.Remove();
            }

            tmp.Clear();
        }


        #endregion

        #region AddWatcher
        public void AddWatcher(IAssetWatcher watcher)
        {
            List<IAssetWatcher> tmp = _watchers;
            List<IAssetWatcher> newList = new List<IAssetWatcher>();
            
            // Copying into a fresh list leaves any enumeration of the old list undisturbed. The
            // reference swap is the only change readers observe.
            newList.InsertRange(0, tmp);
            newList.Add(watcher);
            
            _watchers = newList;

            // The watcher is connected to the shared database access and its activity is relayed
            // through WatcherActivity. It is not started here.
            watcher.Connect(_dbAccess);
            watcher.Activity += new EventHandler<AssetWatcherActivityEventArgs>(OnWatcherActivity);
        }

        #endregion

        #region RemoveWatcher
        public bool RemoveWatcher(IAssetWatcher watcher)
        {
            List<IAssetWatcher> tmp = _watchers;
            List<IAssetWatcher> newList = new List<IAssetWatcher>();
           
            newList.InsertRange(0, tmp);

            // A watcher not in the list leaves the list unchanged and returns false. Otherwise the
            // watcher is stopped, removed and unhooked from activity relaying.
            if (newList.Remove(watcher))
            {
                _watchers = newList;
                watcher.Stop();
                watcher.Remove();
                watcher.Activity -= new EventHandler<AssetWatcherActivityEventArgs>(OnWatcherActivity);
                return true;
            }
            return false;
        }


        #endregion

        #region RemoveWatcher(int index)
        public bool RemoveWatcher(int index)
        {
            List<IAssetWatcher> tmp = _watchers;
            List<IAssetWatcher> newList = new List<IAssetWatcher>();
            
            newList.InsertRange(0, tmp);

            // An out-of-range index returns false without touching the list.
            if (index >= 0 && index < newList.Count)
            {
                IAssetWatcher watcher = newList[index];
                newList.RemoveAt(index);

                _watchers = newList;

                watcher.Stop();
                watcher.Remove();

                return true;
            }

            return false;
        }

        #endregion

        #region WatcherCount
        public int WatcherCount()
        {
            return _watchers.Count;
        }

        #endregion

        #region Watchers
        public IEnumerable<IAssetWatcher> Watchers
        {
            get
            {
                // The reference is read when enumeration begins, so the caller walks that snapshot
                // even if watchers are added or removed meanwhile.
                List<IAssetWatcher> tmp = _watchers;

                foreach (IAssetWatcher watcher in tmp)
                {
                    yield return watcher;
                }
            }
        }


        #endregion

        #region events and event handlers
        public event EventHandler<AssetWatcherActivityEventArgs> WatcherActivity;
        private void OnWatcherActivity(object sender, AssetWatcherActivityEventArgs e)
        {
            if (WatcherActivity != null)
            {
                // Events are re-raised with the service as sender, not the watcher.
                WatcherActivity(this, e);
            }
        }

        private void OnDbStarted(object sender, EventArgs e)
        {
            StartServiceThread();
        }
        #endregion

        #endregion

        #region IPublicInterface Members

        public string Description
        {
            get
            {
                return "AssetWatcherService";
            }
        }

        #endregion

        #region ctor
        public AssetWatcherService(AssetWatcherDBAccess dbAccess)
        {
            _watchers = new List<IAssetWatcher>();
            _dbAccess = dbAccess;
            PublicEvent.Attach<ControlBackgroundActivity>(new ControlBackgroundActivity(OnControlBackgroundActivity));
        }

        #endregion

        #region private fields


        private List<IAssetWatcher> _watchers;
        private AssetWatcherDBAccess _dbAccess;

        private Thread _watcherServiceThread = null;
        private AssetWatcherStartupMode _startupMode;
        private readonly object _startStopLock = new object();


        #endregion

        #region IAssetWatcherService Members
        public AssetWatcherConflictCallback ConflictCallback
        {
            get
            {
                return _dbAccess.ConflictCallback;
            }
            set
            {
                _dbAccess.ConflictCallback = value;
            }
        }

        #endregion
        #region private

        //startup the service within its own thread
        private void StartServiceThread()
        {
            // Locking on the instance and checking IsAlive keeps two callers, such as Start and
            // the DbStarted handler, from launching two startup threads at once.
            lock (this)
            {
                if (_watcherServiceThread != null && _watcherServiceThread.IsAlive)
                {
                    return;
                }

                _watcherServiceThread = new Thread(new ThreadStart(WatcherServiceStart));
                _watcherServiceThread.Name = "watcher service startup";
                _watcherServiceThread.IsBackground = true;
                // The startup thread takes the caller's UI culture, so watchers started on it use
                // the same culture.
                _watcherServiceThread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
                _watcherServiceThread.Start();
                // Once started, we don't need to listen for db started
                _dbAccess.DbStarted -= new EventHandler(OnDbStarted);
            }
        }


        #endregion
        #region IAssetWatcherService Members
        private void WatcherServiceStart() 
        {
            lock (_startStopLock)
            {
                // Just make sure they have all been initialized.
                foreach (IAssetWatcher watcher in _watchers)
                {
                    try
                    {
                        // A watcher whose Start throws is logged and skipped. The service is still
                        // marked running afterwards.
                        watcher.Start(_startupMode);
                    }
                    catch (Exception)
                    {
                        ResDebug.wPrintf(6u, 20u, "AssetWatcherService.WatcherServiceStart(): watcher init failed\n");
                    }
                }
                _isRunning = true;
            }
        }


        #endregion

        #region IAssetWatcherService Members

        public IAssetWatcher GetWatcherByName(string name)
        {
            foreach (IAssetWatcher watcher in _watchers)
            {
                // Names compare by ordinal string equality. The first match wins, and null means
                // no match.
                if (watcher.Name == name)
                {
                    return watcher;
                }
            }

            return null;
        }

        public bool IsRunning
        {
            get
            {
                return _isRunning;
            }
        }

        private void OnControlBackgroundActivity(bool suspend, object hint)
        {
            if (suspend)
            {
                Stop();
                return;
            }
            // Resuming uses the Quick startup mode, not the mode from the last explicit Start.
            Start();
        }

        #endregion
    }
}
