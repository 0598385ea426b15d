/*
 * Routes native document change notifications to registered clients and supplies weakly held
 * collections and events. A static table maps document ids to weak references to
 * NotificationManager instances; DocStateNotify looks a manager up and hands the change to
 * NotifyChange, which appends it under the buffer lock and signals the shared event. NotifyClients
 * later removes the oldest buffered change and passes it to a snapshot of the clients, so
 * callbacks run without the client lock. WeakList stores entries as EquatableWeakReferenceT, which
 * compares by target, and ExplicitWeakEvent keeps its observers in such a list, replacing the list
 * on every change rather than editing it.
 */
using System;
using System.Collections;
using System.Collections.Generic; // For Dictionary, List, IList
using System.Collections.ObjectModel; // For ReadOnlyCollection
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices; // For [HandleProcessCorruptedStateExceptions]
using System.Threading; // For synchronization
using Braveren.TaltaNia; // For ID, ObjectChangedInfo
using Braveren.AppFramework;
using System.Windows.Forms;

public partial class NotificationManager : IObjectChangedCallback, IDisposable
{

    /// <summary>
    /// Weak values let a manager be collected while still listed; lookups remove entries whose
    /// target is gone.
    /// </summary>
    private static Dictionary<UInt32, WeakReference> _notificationManagers = new Dictionary<UInt32, WeakReference>();
    private List<global::INotificationClient> _clients;
    private List<DocumentChangeEntry> _documentChangesBuffer = new List<DocumentChangeEntry> ();
    private DocumentChangeEntry _previousChangeEntry;
    private List<Braveren.TaltaNia.ObjectChangedInfo> _changeList = new List<ObjectChangedInfo>();
    private UInt32 _uStateRegID;
    private readonly ObjectHandle _cpDocument;
    /// <summary>
    /// These statics are shared by all managers: InitializeNotify starts one background thread
    /// running NotifyClientThreadProc, NotifyChange sets _notifyEvent after each buffered change,
    /// and ShutdownNotify sets _cancelEvent.
    /// </summary>
    private static Thread _notifyThread;
    private static AutoResetEvent _notifyEvent = new AutoResetEvent(false);
    private static ManualResetEvent _cancelEvent = new ManualResetEvent(false);

    public static NotificationManager ManagerByDocId(UInt32 documentId)
    {
        // Stays null both when the id is absent and when its manager was collected; in the latter
        // case the stale entry is also dropped.
        NotificationManager retval = null;
        using (new msclr.@lock(_notificationManagers, -1))
        {
            WeakReference reference;
            if (_notificationManagers.TryGetValue(documentId, out reference))
            {
                retval = reference.Target as NotificationManager;

                if (retval == null)
                {
                    _notificationManagers.Remove(documentId);
                }
            }
        }
        return retval;
    }

    public unsafe bool NotifyChange(UInt32 uDocVersion, UInt32 uReason, CPNGObject* DocRoot)
    {
        using (msclr.@lock bufferLock = new msclr.@lock(_documentChangesBuffer, -1))
        {
            // A registration id of UInt32.MaxValue makes the manager drop the change while still
            // reporting success.
            if (_uStateRegID == UInt32.MaxValue)
            {
                return true;
            }
            UInt32 docID = GetDocumentId();
            // The trace level is the document id modulo 5, so document 12 logs at level 2.
            UInt32 logLevel = docID % 5;
            if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(342, logLevel))
            {
                Braveren.AppFramework.DebugLog.Traceln(342, logLevel, "NotificationManager::NotifyChange  ->  DocumentId: {0} NewDocVersion: {1} Reason: {2} RootPtr: {3}", new object[] { docID, uDocVersion, uReason, (uint)Module1.moo(DocRoot) });
            }
            DocumentChangeEntry new_entry;
            new_entry = new DocumentChangeEntry();
            new_entry.RootObject = new NativeRootObject();
            new_entry.RootObject.op_Assign(DocRoot);

            new_entry.Version = uDocVersion;
            new_entry.Reason = uReason;

            _documentChangesBuffer.Add(new_entry);

            // The buffer lock is given up before the event is set, so this thread no longer holds
            // it when a consumer is woken.
            bufferLock.release();
            _notifyEvent.Set();

            GC.KeepAlive(this);
            return true;
        }
    }

    public void RegisterClient(global::INotificationClient client)
    {
        using (new msclr.@lock(_clients, -1))
        {
            // don't register a client twice
            foreach (var current_client in _clients)
            {
                // Duplicates are detected by reference, so registering the same client object a
                // second time has no effect.
                if (ReferenceEquals(client, current_client))
                {
                    return;
                }
            }
            _clients.Add(client);
        }
    }

    public bool UnregisterClient(global::INotificationClient client)
    {
        using (new msclr.@lock(_clients, -1))
        {
            foreach (var current_client in _clients)
            {
                if (ReferenceEquals(client, current_client))
                {
                    _clients.Remove(client);
                    return true;
                }
            }
            return false;
        }
    }

    public virtual unsafe bool ObjectChangedCallback(UInt32* plzObjPath, CPNGObject* cpObject, eObjectChangeType ctype)
    {
        // The implicit bool of ObjectHandle is false when the document handle is null or
        // Module1.mhs rejects it; the change is then ignored but still reported as handled.
        if (!_cpDocument)
        {
            return true;
        }
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(340, 3))
        {
            Braveren.AppFramework.DebugLog.Traceln(340, 3, "NotificationManager::ObjectChangedCallback ", new object[0]);
        }
        ObjectChangedInfo change = new ObjectChangedInfo();
        // The NGID constructor dereferences plzObjPath, so the native caller must pass a valid
        // path pointer.
        change.ObjectId = new NGID(GetDocumentId(), plzObjPath);
        change.ChangeType = ConvertTypes.Convert(ctype);
        // Log this event
        UInt32 logLevel = GetDocumentId() % 5;
        if(Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(342, logLevel))
        {
            Braveren.AppFramework.DebugLog.Traceln(342, logLevel, "NotificationManager::ObjectChangedCallback  ->  Adding to Change List - ChangeType: {0} ObjId: {1} ObjectPtr: {2}   ", new object[] { change.ChangeType.ToString(), change.ObjectId.ToString(), (uint)Module1.moo(cpObject) });
        }
        _changeList.Add(change);

        GC.KeepAlive(this);
        return true;
    }

    public static unsafe bool DocStateNotify(UInt32 dwDocumentID, UInt32 uDocVersion, UInt32 uReason, CPNGObject* DocRoot, vfcore.CPObjectMemory* cpUserData)
    {
        NotificationManager notificationManager;
        using (msclr.@lock managersLock = new msclr.@lock(_notificationManagers, -1))
        {
            WeakReference reference;
            if (!_notificationManagers.TryGetValue(dwDocumentID, out reference))
            {
                // With no manager for the document, or only a collected one, the notification is
                // dropped and true is still returned.
                return true;
            }
            notificationManager = reference.Target as NotificationManager;

            if (notificationManager == null)
            {
                _notificationManagers.Remove(dwDocumentID);
                return true;
            }

            // The registry lock is released before calling into the manager, so NotifyChange,
            // which takes the buffer lock, never runs while the registry lock is held.
            managersLock.release();
            return notificationManager.NotifyChange(uDocVersion, uReason, DocRoot);
        }
    }

    public static void InitializeNotify()
    {
        // IsBackground keeps this thread from holding the process open; each call creates a new
        // thread and overwrites _notifyThread.
        _notifyThread = new Thread(NotifyClientThreadProc);
        _notifyThread.Name = "PCLS Notification Manager";
        _notifyThread.IsBackground = true;

        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(340, 3))
        {
            Braveren.AppFramework.DebugLog.Traceln(340, 3, "NotificationManager::InitializeNotify ", new object[0]);
        }
        _notifyThread.Start();
    }

    public static void ShutdownNotify()
    {
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(340, 3))
        {
            Braveren.AppFramework.DebugLog.Traceln(340, 3, "NotificationManager::ShutdownNotify ", new object[0]);
        }
        // Only signals cancellation; it neither waits for the thread nor clears buffered changes.
        _cancelEvent.Set();
    }
    
    private bool NotifyClients()
    {
        DocumentChangeEntry nextEntry;
        using (new msclr.@lock(_documentChangesBuffer, -1))
        {
            if (_documentChangesBuffer.Count == 0)
            {
                // False reports an empty buffer, so a caller can loop until every pending change
                // has been delivered.
                return false;
            }
            // The oldest entry is taken first, so changes reach clients in the order NotifyChange
            // received them, and each call delivers a single entry.
            nextEntry = _documentChangesBuffer[0];
            _documentChangesBuffer.RemoveAt(0);
        }
        using (msclr.@lock clientsLock = new msclr.@lock(_clients, -1))
        {
            // The snapshot lets the client lock be released before any client code runs, and
            // registrations changed during delivery do not affect this round.
            global::INotificationClient[] realizedClients = new global::INotificationClient[_clients.Count];
            _clients.CopyTo(realizedClients);
            clientsLock.release();
            NotifyClients(realizedClients, ref nextEntry);
        }
        return true;
    }

    #region C# Dispose Pattern

    ~NotificationManager()
    {
        Dispose(false);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool fCalledByUser)
    {
        if (fCalledByUser)
        {
            try
            {
                nlo();
            }
            finally
            {
                // The finally disposes the document handle even when nlo throws.
                _cpDocument.Dispose();
            }
        }
        else
        {
            // A finalizer call runs only OnFinalize and leaves nlo and _cpDocument untouched.
            OnFinalize();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void OnFinalize()
    {
    }
    #endregion
}

internal class WeakReferenceT<T> : WeakReference where T : class
{
    public virtual T Target
    {
        get
        {
            return (T)base.Target;
        }
    }
    public WeakReferenceT(T target) : base(target) { }
}

internal abstract class BaseWeakCollection<TItem, TWeakReference> : ICollection<TItem> where TItem : class where TWeakReference : WeakReferenceT<TItem>
{
    private bool _changed;

    public abstract IEnumerator<TItem> GetEnumerator();

    public abstract WeakReferenceT<TItem> CreateWeakReference(TItem item);
    public abstract ICollection<WeakReferenceT<TItem>> GetInternalCollection();

    public virtual int Count
    {
        // Counts stored references, including those whose targets were collected, so it can exceed
        // the number of live items.
        get { return GetInternalCollection().Count; }
    }

    public virtual bool IsReadOnly
    {
        get { return GetInternalCollection().IsReadOnly; }
    }

    protected bool Changed
    {
        get { return _changed; }
        set { _changed = value; }
    }

    public virtual void Add(TItem item)
    {
        _changed = true;
        // Each item is stored through CreateWeakReference, so the collection does not keep it
        // alive.
        GetInternalCollection().Add(CreateWeakReference(item));
    }

    public virtual void Clear()
    {
        _changed = true;
        GetInternalCollection().Clear();
    }

    public virtual bool Contains(TItem item)
    {
        // Matching works because the wrapper's Equals compares targets, so a fresh wrapper matches
        // a stored one around the same object.
        return GetInternalCollection().Contains(CreateWeakReference(item));
    }

    public virtual void CopyTo(TItem[] tArray, int arrayIndex)
    {
        int tArrayCurrent = 0;
        // Example with three stored references where the second was collected: the two live items
        // fill the first two slots from arrayIndex and the third slot is set to null, so tArray
        // needs room for Count entries.
        int tArrayLength = Count;
        foreach (WeakReferenceT<TItem> weakRef in GetInternalCollection())
        {
            TItem item = weakRef.Target;
            if (item != null)
            {
                tArray[tArrayCurrent + arrayIndex] = item;
                ++tArrayCurrent;
            }
        }
        while (tArrayCurrent < tArrayLength)
        {
            TItem item = default(TItem);
            tArray[tArrayCurrent + arrayIndex] = item;
            ++tArrayCurrent;
        }
    }

    public virtual bool Remove(TItem item)
    {
        _changed = true;
        return GetInternalCollection().Remove(CreateWeakReference(item));
    }

    public virtual void Compress()
    {
        _changed = true;
        // A wrapper around null equals every stored reference whose target is null, so each Remove
        // drops one collected or null entry until none is left.
        WeakReferenceT<TItem> nullWeakReference = new EquatableWeakReferenceT<TItem>(default(TItem));
        while (GetInternalCollection().Remove(nullWeakReference))
        {
        }
    }

    protected virtual System.Collections.IEnumerator IEnumerator_GetEnumerator()
    {
        return GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return IEnumerator_GetEnumerator();
    }
}

internal class EquatableWeakReferenceT<T> : WeakReferenceT<T> where T : class
{
    public EquatableWeakReferenceT(T target) : base(target) { }

    public override bool Equals(Object other)
    {
        WeakReference otherRef = other as WeakReference;
        if (otherRef == null)
        {
            // A plain object is compared directly with this target, so a weak reference also
            // equals the object it holds.
            return object.ReferenceEquals(other, Target);
        }
        return object.ReferenceEquals(otherRef.Target, Target);
    }
}

internal partial class WeakList<TItem> : BaseWeakCollection<TItem, EquatableWeakReferenceT<TItem>>, IList<TItem> where TItem : class
{
    private List<WeakReferenceT<TItem>> _list = new List<WeakReferenceT<TItem>>();

    public virtual TItem this[int index]
    {
        get
        {
            return _list[index].Target;
        }
        set
        {
            _list[index] = new EquatableWeakReferenceT<TItem>(value);
        }
    }

    public WeakList()
    {
    }

    public virtual int IndexOf(TItem item)
    {
        return _list.IndexOf(new EquatableWeakReferenceT<TItem>(item));
    }

    public virtual void Insert(int index, TItem item)
    {
        _list.Insert(index, new EquatableWeakReferenceT<TItem>(item));
    }

    public virtual void RemoveAt(int index)
    {
        _list.RemoveAt(index);
    }

    public override IEnumerator<TItem> GetEnumerator()
    {
        // Starting an enumeration clears Changed; Add, Clear, Remove and Compress set it again.
        Changed = false;
        return new WeakListEnumerator(this);
    }

    public WeakList<TItem> GetRange(int index, int count)
    {
        WeakList<TItem> tmpList = new WeakList<TItem>();
        // The loop runs i from index up to but not including count, so count acts as an end index;
        // ExplicitWeakEvent passes 0 and Count, which copies every entry, and the copy shares the
        // same weak reference objects.
        tmpList._list.Capacity = count - index;
        for (int i = index; i < count; ++i)
        {
            tmpList._list.Add(_list[i]);
        }
        return tmpList;
    }

    public override WeakReferenceT<TItem> CreateWeakReference(TItem item)
    {
        return new EquatableWeakReferenceT<TItem>(item);
    }

    public override ICollection<WeakReferenceT<TItem>> GetInternalCollection()
    {
        return _list;
    }
}

public class ExplicitWeakEvent<TWeakEventArgs>
{
    public interface IExplicitWeakEventObserver
    {
        void OnWeakEvent(object sender, TWeakEventArgs args);
    }

    private WeakList<IExplicitWeakEventObserver> _observers;
    private object _lock;

    public bool IsThreadSafe
    {
        // Controls only whether Add and Remove lock; Raise never takes the lock.
        get { return _lock != null; }
    }

    public ExplicitWeakEvent(bool threadSafe)
    {
        _observers = new WeakList<IExplicitWeakEventObserver>();
        if (threadSafe)
        {
            _lock = new Object();
        }
        else
        {
            _lock = null;
        }
    }

    public void Add(IExplicitWeakEventObserver observer)
    {
        if (_lock != null)
        {
            using (new msclr.@lock(_lock, -1))
                __add(observer);
        }
        else
        {
            __add(observer);
        }
    }

    public void Remove(IExplicitWeakEventObserver observer)
    {
        if (_lock != null)
        {
            using (new msclr.@lock(_lock, -1))
            {
                __remove(observer);
            }
        }
        else
        {
            __remove(observer);
        }
    }

    public void Raise(object sender, TWeakEventArgs args)
    {
        // The enumerator reads _observers once, and Add and Remove publish a new list instead of
        // editing this one, so a change during Raise does not disturb the enumeration.
        foreach (IExplicitWeakEventObserver observer in _observers)
        {
            // Collected observers come back as null and are skipped.
            if (observer != null)
            {
                observer.OnWeakEvent(sender, args);
            }
        }
    }

    private void __add(IExplicitWeakEventObserver observer)
    {
        // Copy, change, then publish: the old list stays intact for any Raise already enumerating
        // it.
        WeakList<IExplicitWeakEventObserver> clone = _observers.GetRange(0, _observers.Count);
        clone.Add(observer);
        _observers = clone;
    }

    private void __remove(IExplicitWeakEventObserver observer)
    {
        WeakList<IExplicitWeakEventObserver> clone = _observers.GetRange(0, _observers.Count);
        // Matches by target through EquatableWeakReferenceT and removes one entry for the
        // observer.
        clone.Remove(observer);
        _observers = clone;
    }
}

public class RTObjectWrapperEventArgs : EventArgs
{
    private List<IRTObjectWrapper> _list;
    private IRTObjectWrapper _parent;
    private eObjectChangeType _changeType;

    public RTObjectWrapperEventArgs(eObjectChangeType changeType, IRTObjectWrapper parent, List<IRTObjectWrapper> list)
    {
        _list = new List<IRTObjectWrapper>();
        // Copies the caller's list, so later changes to it are not seen through ChangedChilds.
        _list.AddRange(list);
        this._parent = parent;
        this._changeType = changeType;
    }

    public RTObjectWrapperEventArgs(eObjectChangeType changeType, IRTObjectWrapper parent)
    {
        _list = new List<IRTObjectWrapper>();
        this._parent = parent;
        this._changeType = changeType;
    }

    public IRTObjectWrapper ChangedObject
    {
        get { return _parent; }
    }
    public IList<IRTObjectWrapper> ChangedChilds
    {
        // Each call wraps the internal list in a new read-only view, so callers cannot add or
        // remove through it.
        get { return new ReadOnlyCollection<IRTObjectWrapper>(_list); }
    }
    public eObjectChangeType ChangeType
    {
        get { return _changeType; }
    }
}
