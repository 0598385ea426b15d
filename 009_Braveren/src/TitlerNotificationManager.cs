/*
 * Keeps one manager per process that maps titler ids to weak references of their notification
 * clients, and starts a background notify thread on first use. Registration and removal lock the
 * id map. NotifyClients walks a batch of change entries and calls NotifyChanged on each client
 * that is still alive, tracing the ones that were collected. Shutdown sets a static cancel event,
 * and Dispose clears the map and the change queue under the same lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Braveren.TaltaNia;
using Braveren.AppFramework;

public partial class TitlerNotificationManager : IDisposable
{
    #region Singelton
    /// <summary>
    /// The first call builds the manager and starts its thread; later calls return the same object.
    /// </summary>
    public static TitlerNotificationManager Instance()
    {
        if (_instance == null)
        {
            _instance = new TitlerNotificationManager();
            _instance.Initialize();
        }

        return _instance;
    }

    public void RegisterClient(UInt32 titlerId, ITitlerNotificationClient client)
    {
        lock (_titlers)
        {
            // A second registration for an id that is already present is ignored, so the first
            // client stays.
            if (!_titlers.ContainsKey(titlerId))
            {
                _titlers.Add(titlerId, new WeakReference(client));
            }
        }
    }

    public Boolean UnregisterClient(UInt32 titlerId, ITitlerNotificationClient client)
    {
        bool rc;
        lock (_titlers)
        {
            // Removes by id alone; the client argument is not compared, and the result is false
            // when the id was absent.
            rc = _titlers.Remove(titlerId);
        }
        return rc;
    }
    #endregion

    #region Notify Thread
    public static void Shutdown()
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(340, 3))
        {
            DebugLog.Traceln(340, 3, "TitlerNotificationManager::Shutdown" + " " + "");
        }
        // Only signals the cancel event here; it neither joins the thread nor clears the maps.
        _cancelEvent.Set();
    }

    private void Initialize()
    {
        _notifyThread = new System.Threading.Thread(new ThreadStart(NotifyClientThreadProc));
        _notifyThread.Name = "PCLS Titler Notification Manager";
        _notifyThread.IsBackground = true;
        if (ResDebug.Is_wPrintf_User_Level_Active(340, 3))
        {
            DebugLog.Traceln(340, 3, "TitlerNotificationManager::Initialize" + " " + "");
        }
        _notifyThread.Start();
    }

    private Boolean NotifyClients(ChangeBufferEntry[] changes)
    {
        for (int cnt = 0; cnt < changes.Length; cnt++)
        {
            ChangeBufferEntry entry = changes[cnt];
            // A collected client gives a null Target; the second null check covers the client
            // being collected between the two reads of Target.
            if (entry.TitlerNotificationClient.Target != null)
            {
                ITitlerNotificationClient client = (ITitlerNotificationClient)entry.TitlerNotificationClient.Target;
                if (client != null)
                {
                    client.NotifyChanged(entry.ChangeList);
                    continue;
                }
            }
            if (ResDebug.Is_wPrintf_User_Level_Active(340, 4))
            {
                DebugLog.Traceln(340, 4, "TitlerNotificationManager::NotifyClients" + " " + "Titler Is Dead.");
            }
        }
        return true;
    }
    #endregion

    #region Private Functions
    private TitlerNotificationManager()
    {
        // The maps are static but are filled in here, so they exist once the first instance is
        // built.
        _titlers = new Dictionary<uint, WeakReference>();
        _changeQueue = new List<ChangeBufferEntry>();
    }

    private class ChangeBufferEntry : IDisposable
    {
        public WeakReference TitlerNotificationClient;
        public List<TitleChangedInfo> ChangeList;
        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing) // called by client
            {
                ChangeList.Clear();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    protected virtual void Dispose(Boolean disposing)
    {
        if (disposing)
        {
            lock (_titlers)
            {
                _titlers.Clear();
                _changeQueue.Clear();
            }
        }
    }

    #region IDisposable Members

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    #endregion

    #region Private Member Variables
    private static Dictionary<UInt32, WeakReference> _titlers;
    private static List<ChangeBufferEntry> _changeQueue;
    private static System.Threading.AutoResetEvent _notifyEvent = new AutoResetEvent(false);
    private static System.Threading.Thread _notifyThread;

    private static System.Threading.ManualResetEvent _cancelEvent = new ManualResetEvent(false);
    private static TitlerNotificationManager _instance = null;
    #endregion      
    
}

public class CTitleChangedEventArgs : TitleChangedEventArgs
{
    public CTitleChangedEventArgs(List<TitleChangedInfo> changes)
    {            
        // Copies the list, so later changes to the caller's list do not change these args.
        _changes = new List<TitleChangedInfo>();
        _changes.InsertRange(0, changes);
    }

    public override IList<TitleChangedInfo> ChangedObjectIds
    {
        // Hands out a read-only view over the copy rather than the list itself.
        get { return _changes.AsReadOnly(); }
    }

    List<TitleChangedInfo> _changes;
}
