/*
 * Snapshots wrap a native document object and let callers ask it for typed views by interface type
 * through Is and As. A master snapshot subscribes to the object's Changed event. It caches the
 * proxies it builds in a WeakListenerByKeyInvoker keyed by the requested type, holding each only
 * weakly, so an unused proxy can be collected and rebuilt later. Proxies come from factory
 * delegates that callers register per interface type in one static table shared by all snapshots.
 * A delegate is called with TestOnly set to answer Is, and with it cleared to build an instance
 * for As. On a change, the master's OnWeakEvent passes the change kind to every cached proxy that
 * is still alive before running its own hooks, while each proxy holds its master strongly and
 * forwards identity, version and cast calls to it.
 */
using System.Runtime.InteropServices;
using Braveren.TaltaNia;
using Braveren.AppFramework;

using msclr;




/// <summary>
/// Maps each key to at most one listener held through a WeakReference, so storing a listener here
/// never keeps it alive. Every dictionary access happens under lock(this), while listener callbacks
/// run after the lock is released. Entries whose target was collected are pruned lazily by
/// TryGetKeyHandler, InvokeAll and Invoke rather than when the collection happens.
/// </summary>
internal class
  WeakListenerByKeyInvoker<TKey,TWeakNotifyArgs>
{
  public
                  WeakListenerByKeyInvoker()
  {
    // Assigned only here and never replaced, so the lock(this) blocks below are all that guard it.
    _typeToInterfaceDictionary = new
      System.Collections.Generic.Dictionary<TKey,System.WeakReference>();
  } //<< WeakListenerByKeyInvoker.WeakListenerByKeyInvoker



  /// <summary>
  /// Replaces whatever entry the key has with a weak reference to handlingInterface and returns the
  /// previous listener, or null when there was none or it was already collected. The caller must
  /// keep handlingInterface reachable elsewhere; otherwise it drops out of the table after the next
  /// collection. Passing null stores a dead entry that the next lookup removes.
  /// </summary>
  public IWeakListener
                  SetKeyHandler(TKey key, IWeakListener handlingInterface)
  {
    IWeakListener oldHandler;
    System.WeakReference oldTarget;
    
    ///<summary>prevent move operations as WeakReferences have to be
    ///destroyed properly.</summary>
    lock (this)
    {
      oldHandler = null;
      oldTarget = null;
      
      ///<remarks>replace existing entries</remarks>
      if (_typeToInterfaceDictionary.TryGetValue(key,out oldTarget))
      {
        oldHandler = (IWeakListener)oldTarget.Target;
        _typeToInterfaceDictionary.Remove(key);
      } //<< if
      _typeToInterfaceDictionary.Add(key,new System.WeakReference(handlingInterface));
    }//<< lock:this
    
    return oldHandler;
  }//<< WeakListenerByKeyInvoker.SetKeyHandler



  /// <summary>
  /// Drops the key's entry and returns its listener if still alive; an absent key and a collected
  /// listener both give null, so the result cannot tell the two apart.
  /// </summary>
  public IWeakListener
                  RemoveKeyHandler(TKey key)
  {
    IWeakListener oldInterface;
    System.WeakReference oldTarget;

    ///<summary>prevent move operations as WeakReferences have to be
    ///destroyed properly.</summary>
    lock (this)
    {
      oldTarget = null;
      oldInterface = null;

      ///<remarks>currently there is no entry, stop</remarks>
      if (!_typeToInterfaceDictionary.TryGetValue(key,out oldTarget))
        return null;

      oldInterface = (IWeakListener)oldTarget.Target;
      _typeToInterfaceDictionary.Remove(key);
    } //<< lock:this

    return oldInterface;
  } //<< WeakListenerByKeyInvoker.RemoveKeyHandler



  /// <summary>
  /// Returns true, with listener set, only for a live entry; listener is cleared first, so it is
  /// null whenever false comes back. A found but collected entry is removed and reported as false,
  /// so even a lookup that only wants the bool changes the dictionary.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  public bool
                  TryGetKeyHandler(TKey key, ref IWeakListener listener)
  {
    ///<summary>prevent move operations as WeakReferences have to be
    ///destroyed properly.</summary>
    lock (this)
    {
      System.WeakReference interfaceWeakRef = null;
      listener = null; 

      ///<remarks>retrieve the existing entry</remarks>
      if (_typeToInterfaceDictionary.TryGetValue(key,out interfaceWeakRef))
      {
        IWeakListener i = (IWeakListener)interfaceWeakRef.Target;
        listener = i;
          
        if (i == null)
          _typeToInterfaceDictionary.Remove(key);
        else
          return true;
      }

      return false;
    }//<< lock:this
  }//<< WeakListenerByKeyInvoker.TryGetKeyHandler



  /// <summary>
  /// Notifies every live listener with the same args. Live listeners are copied into invokeList
  /// under the lock and called after it is released, so listeners set or removed during the calls
  /// do not change who is notified in this round.
  /// </summary>
  public
  void
                  InvokeAll(TWeakNotifyArgs args)
  {
    System.Collections.Generic.List<IWeakListener> invokeList =
      new
    System.Collections.Generic.List<IWeakListener>();

    lock (this)
    {
      System.Collections.Generic.List<TKey> removeables =
        new System.Collections.Generic.List<TKey>();

      // Dead keys are gathered in removeables and removed after the loop, because removing from a
      // Dictionary while enumerating its Keys throws.
      foreach (TKey t in _typeToInterfaceDictionary.Keys)
      {
        IWeakListener interfaceImpl = null;
        System.WeakReference interfaceWeakRef = null;

        ///<remarks>retrieve the existing entry</remarks>
        if (_typeToInterfaceDictionary.TryGetValue(t,out interfaceWeakRef))
        {
          interfaceImpl = (IWeakListener)interfaceWeakRef.Target;
          if (interfaceImpl == null)
            removeables.Add(t);
          else
            invokeList.Add(interfaceImpl);
        }
      }

      foreach (TKey i in removeables)
        _typeToInterfaceDictionary.Remove(i);

    } //<< lock:this

    // Each call is wrapped on its own, so one failing listener does not stop the rest: with three
    // listeners where the second throws, the first and third are still notified and the caller
    // sees no error.
    foreach (IWeakListener iterator in invokeList)
    {
      try { iterator.OnWeakNotification(args); }
      catch (System.Exception) {}
    } //<< foreach
  } //<< WeakListenerByKeyInvoker.InvokeAll



  /// <summary>
  /// Notifies only the listener stored under key, if it is still alive. An absent key does nothing,
  /// a collected listener removes the key, and unlike in InvokeAll an exception from the listener
  /// reaches the caller.
  /// </summary>
  public
  void
                  Invoke(TKey key, TWeakNotifyArgs args)
  {
    System.WeakReference interfaceWeakRef = null;

    lock (this)
    {
      ///<remarks>prepare the invoking if the key is still in use</remarks>
      if (!_typeToInterfaceDictionary.TryGetValue(key,out interfaceWeakRef))
        return;
    } //<< lock:this

    // The target is resolved after the lock is left, and the callback below then runs without the
    // lock held.
    IWeakListener interfaceImpl = (IWeakListener)(interfaceWeakRef.Target);
    if (interfaceImpl == null)
    {
      lock (this)
      {
        _typeToInterfaceDictionary.Remove(key);
      }
      return;
    }

    interfaceImpl.OnWeakNotification(args);

  } //<< WeakListenerByKeyInvoker.Invoke



  private System.Collections.Generic.Dictionary<TKey,System.WeakReference>
    _typeToInterfaceDictionary;



  /// <summary>
  /// Implemented by every listener stored in the invoker; OnWeakNotification receives exactly the
  /// args passed to InvokeAll or Invoke.
  /// </summary>
  public interface IWeakListener
  {
    void OnWeakNotification(TWeakNotifyArgs args);
  } //<< WeakListenerByKeyInvoker.IWeakListener

} //<< class WeakListenerByKeyInvoker





/// <summary>
/// Abstract base of all snapshots. It exposes identity, versions, naming, metadata and marker reads
/// of a native object, plus typed access through Is and As, with OnCustomCast and OnTryCustomCast
/// as the cast extension points. Subclasses learn of changes through OnNGObjectChanged and
/// OnNGObjectDeleted.
/// </summary>
public abstract class
  CObjectSnapshot
  :
  CExternalInterface,
  Braveren.TaltaNia.IObjectSnapshot
{
  /// <summary>
  /// Carries one factory request in both directions. Is-style callers set TestOnly and read
  /// TestResult, while As-style callers clear TestOnly and read Instance, which CreateProxy leaves
  /// null when the object does not offer the interface.
  /// </summary>
  public class
    CFactoryArgs
  {
    ///<remarks>The input: the requested interface</remarks>
    public System.Type Type;
    ///<remarks>Input: the instance that requested the interface</remarks>
    public CObjectSnapshot Master;
    ///<remarks>Input: just test if the interface can be created</remarks>
    public bool TestOnly;

    ///<remarks>Output: is the interface implemented</remarks>
    public bool TestResult;
    ///<remarks>Output: the newly created interface (only if !TestOnly)</remarks>
    public Braveren.TaltaNia.IObjectSnapshot Instance;
  } //<< class CFactoryArgs



  public abstract
  T
                  As<T>() ;



  [return: MarshalAs(UnmanagedType.U1)]
  public abstract
  bool
                  Is<T>() ;



  public abstract
  bool
                  IsVersioned { [return: MarshalAs(UnmanagedType.U1)] get ; }



  public abstract
  ID
                  ObjectId { get ; }



  public abstract
  ChangeCount
                  ObjectVersion { get ; }



  public abstract
  uint
                  DocumentVersion { get ; }



  public abstract
  uint
                  DocumentInstanceId { get ; }



  public abstract
  int
                  OwningThreadId { get ; }



  /// <summary>
  /// Forwards unchanged to the base. The U1 attribute, used on the other bool members here too,
  /// marshals the bool to native callers as a single byte.
  /// </summary>
  public override
  bool
                  Valid { [return: MarshalAs(UnmanagedType.U1)] get { return base.Valid; } }



  public abstract
  string
                  Name { get ; }



  public abstract
  string
                  UniqueName { get ; }



  public abstract
  ObjectType
                  ObjectType { get ; }



  public abstract
  string
                  GetMetadata(string tagName);



  public abstract
  uint
                  GetNumberOfMarkers();



  public abstract
  MTime
                  GetMarkerPosition(uint index);



  public abstract
  MTime
                  GetMarkerDuration(uint index);



  public abstract
  string
                  GetMarkerProperty(uint index, string tagName);



  public abstract
  IDocumentInstance
                  GetDocument() ;



  public abstract
  ngObject
                  MasterObject() ;



  /// <summary>
  /// Extension point for As: a non-null result is returned as the cast result before any proxy is
  /// looked up or built. It should agree with OnTryCustomCast, which Is uses for the same type;
  /// otherwise Is and As answer differently.
  /// </summary>
  protected abstract
  object
                  OnCustomCast(System.Type type) ;



  [return: MarshalAs(UnmanagedType.U1)]
  protected abstract
  bool
                  OnTryCustomCast(System.Type type) ;



  /// <summary>
  /// Hook for any change other than a deletion. A master runs it after its proxies were notified; a
  /// proxy runs it when the master passes the change on.
  /// </summary>
  protected abstract
  void
                  OnNGObjectChanged() ;



  protected abstract
  void
                  OnNGObjectDeleted() ;

  
  
  
  /// <summary>
  /// Stores the factory under typeof(TInterfaceType) in the static table that every snapshot
  /// shares. As and Is look that table up by typeof(T), so the type registered here must be exactly
  /// the type callers pass as T.
  /// </summary>
  public static
  void
                  RegisterIObjectSnapshotImplementation<TInterfaceType>
                  (DelegateByKeyInvoker<System.Type,CFactoryArgs>.TypedArgsDelegate factoryDelegate)
  {
    _interfaceImplementations.SetKeyHandler(typeof(TInterfaceType),
                                            factoryDelegate);
  } //<< RegisterIObjectSnapshotImplementation
  
  
  /// <summary>
  /// One table for all instances, reached by masters through CanCreateInterface and
  /// CreateInterface.
  /// </summary>
  protected static
    DelegateByKeyInvoker<System.Type,CFactoryArgs>
                  _interfaceImplementations =
    new DelegateByKeyInvoker<System.Type,CFactoryArgs>();
} //<< class CObjectSnapshot



/// <summary>
/// Immutable carrier of one change kind, passed from a master to its proxies through InvokeAll.
/// </summary>
public class
  CObjectChangedArgs
{
  private eObjectChangeType _changeType;

  public
                  CObjectChangedArgs(eObjectChangeType changeType)
  {
    _changeType = changeType;
  }



  public eObjectChangeType
                  ObjectChangeType
  {
    get { return _changeType; }
  } //<< ObjectChangeType



} //<< class CObjectChangedArgs



/// <summary>
/// Owns the link to one native object: subscribes to its change event, answers Is and As, and
/// caches the proxies it builds in _activeInterfaces by requested type. The cache is weak, so it
/// never keeps a proxy alive; instead each proxy keeps its master alive through its strong
/// _masterSnapshot field.
/// </summary>
public class
  CMasterObjectSnapshot
  :
  CObjectSnapshot,
  ExplicitWeakEvent<RTObjectWrapperEventArgs>.IExplicitWeakEventObserver
{
  protected NGID
                        _id;
  protected ngObject
                        _pNGObject;
  /// <summary>
  /// Document version captured at construction; unlike ObjectVersion it is not refreshed
  /// afterwards.
  /// </summary>
  protected uint
                        _docVersion;
  /// <summary>
  /// Kept as long but exposed as uint through DocumentInstanceId.
  /// </summary>
  protected long
                        _docInstanceId;

  /// <summary>
  /// Proxies are keyed by the interface type they were requested as, not by their own runtime type.
  /// </summary>
  private
    WeakListenerByKeyInvoker<System.Type,CObjectChangedArgs>
                        _activeInterfaces;
  private IDocumentInstance
                        _document;
  private System.EventHandler<RTObjectWrapperEventArgs>
                        _handler;

  private
  CMasterObjectSnapshot()
  {}
  
  /// <summary>
  /// Captures the object's id and the document's version and instance id at this moment, then
  /// subscribes to the object's changes. If any step throws, the finally disposes the base part
  /// while the exception continues to the caller, so a half-built snapshot is cleaned up before it
  /// could be returned.
  /// </summary>
  public
  CMasterObjectSnapshot(IDocumentInstance document, ngObject obj)
  {
    bool ok = false;

    try
    {
      _pNGObject      = obj;
      _id             = obj.Id;
      _docVersion     = document.DocumentVersion;
      _docInstanceId  = document.InstanceId;
      _document       = document;

      // Created before the subscription, so a change delivered through OnWeakEvent already finds
      // the proxy table in place.
      _activeInterfaces =
        new
        WeakListenerByKeyInvoker<System.Type,CObjectChangedArgs>();

      // register for 'changed' events (both, metadata and attr.changes, i.e. .ChangeCount )
      RegisterRTObjectWrapper(obj);
      
      // Set last, so only a constructor that reached this point skips the dispose in finally.
      ok = true;
    }
    finally
    {
      if (!ok)
        base
              .Dispose(true);
    }
  } //<< CMasterObjectSnapshot::CMasterObjectSnapshot



  /// <summary>
  /// Only the id is recorded; _pNGObject, _document and _activeInterfaces keep their default null,
  /// and no change subscription is made.
  /// </summary>
  public
  CMasterObjectSnapshot(NGID id)
  {
    bool          ok = false;

    try
    {
      _id             = id;

      ok = true;
    }
    finally
    {
      if (!ok)
        base
              .Dispose(true);
    }
  } //<< CMasterObjectSnapshot::CMasterObjectSnapshot



  /// <summary>
  /// Looks in the order of Is: the snapshot itself, a custom cast, a cached proxy, and last a new
  /// proxy from the factory (default when none is registered).
  /// </summary>
  public override
  T
                  As<T>()
  {
    CheckState();

    System.Type type = typeof(T);

    // The snapshot itself is returned when it already is a T, e.g. As<IObjectSnapshot>() returns
    // this without consulting the factory table.
    if (type.IsAssignableFrom(GetType()))
      return (T)(object)this;

    object custom = OnCustomCast(type);
    if (custom != null)
      return (T)custom;

    // A live cached proxy is reused, so two As<T>() calls for the same T return the same instance
    // as long as the first result is still reachable somewhere.
    WeakListenerByKeyInvoker<System.Type,CObjectChangedArgs>.IWeakListener existing = null;
    if (_activeInterfaces.TryGetKeyHandler(type,ref existing))
      return (T)existing;

    // Reached on a cache miss, including after an earlier proxy for T was collected and its entry
    // pruned by the lookup above.
    return CreateInterface<T>();
  } //<< CMasterObjectSnapshot::As



  /// <summary>
  /// The object's wrapper reports a change: every live proxy hears it, then the master itself.
  /// </summary>
  public virtual
  void
                  OnWeakEvent(object sender, RTObjectWrapperEventArgs args)
  {
    // Proxies are notified first, so each has already reacted or dropped its native interface when
    // the master's own hook runs. Their exceptions are swallowed inside InvokeAll, while an
    // exception from the master's hook propagates out of this method.
    _activeInterfaces.InvokeAll(new CObjectChangedArgs(args.ChangeType));

    // The change kind is cast to ObjectChangeType for the comparison; only Deleted selects
    // OnNGObjectDeleted, and every other kind goes to OnNGObjectChanged.
    if ((Braveren.TaltaNia.ObjectChangeType)args.ChangeType == Braveren.TaltaNia.ObjectChangeType.Deleted)
      OnNGObjectDeleted();
    else
      OnNGObjectChanged();
  } //<< CMasterObjectSnapshot::OnWeakEvent



  /// <summary>
  /// Same order as As, but the last step only asks the factory with TestOnly. A true answer from it
  /// builds and caches nothing, so a later As&lt;T&gt;() still runs the factory.
  /// FindExistingInterface also prunes a collected entry for T as a side effect.
  /// </summary>
  public override
  bool
                  Is<T>()
  {
    CheckState();

    System.Type type = typeof(T);

    if (type.IsAssignableFrom(GetType()))
      return true;

    if (OnTryCustomCast(type))
      return true;

    if (FindExistingInterface<T>())
      return true;
    
    if (CanCreateInterface<T>())
      return true;
    
    return false;
  } //<< CMasterObjectSnapshot::Is



  public override
  bool
                  IsVersioned
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      CheckState();
    
      // A snapshot counts as versioned when it carries a valid id.
      return !_id.IsInvalid();
    } //<< IsVersioned::get
  } //<< CMasterObjectSnapshot::IsVersioned
  
  

  public override
  ID
                  ObjectId
  {
    get { return _id; }
  } //<< ObjectId() 
  
  

  public override
  ChangeCount
                  ObjectVersion
  {
    // Read from the native object on every call, so it can differ from the version current when
    // this snapshot was built.
    get { return _pNGObject.Version; }
  } //<< ObjectVersion
  

  public override
  uint
                  DocumentVersion
  {
    get { return _docVersion; }
  } //<< DocumentVersion



  public override
  uint
                  DocumentInstanceId
  {
    get
    {
      CheckState();
      // Only the low 32 bits survive the cast: in the default unchecked context an instance id of
      // 0x100000005 is reported as 5.
      return (uint)_docInstanceId;
    } //<< DocumentInstanceId::get
  } //<< DocumentInstanceId
  

  public override
  int
                  OwningThreadId
  {
    get
    {
      return GetOwningThreadId();
    } //<< OwningThreadId::get
  } //<< OwningThreadId
  

  public override
  bool
                  Valid
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      return base.Valid;
    } //<< Valid::get
  } //<< Valid
  

  public override
  string
                  Name
  {
    // Names, metadata and markers are read from the native object on each call, not cached in the
    // snapshot.
    get { return MasterObject().Name; }
  } //<< Name
  

  public override
  string
                  UniqueName
  {
    get { return MasterObject().UniqueName; }
  } //<< UniqueName
  

  public override
  ObjectType
                  ObjectType
  {
    get { return _pNGObject.GetObjectType(); }
  } //<< ObjectType



  public override
  string
                  GetMetadata(string tagName)
  {
    return MasterObject().GetMetadata(tagName);
  } //<< GetMetadata



  public override
  uint
                  GetNumberOfMarkers()
  {
    return MasterObject().GetNumberOfMarkers();
  } //<< GetNumberOfMarkers



  public override
  MTime
                  GetMarkerPosition(uint index)
  {
    return MasterObject().GetMarkerPosition(index);
  } //<< GetMarkerPosition



  public override
  MTime
                  GetMarkerDuration(uint index)
  {
    return MasterObject().GetMarkerDuration(index);
  } //<< GetMarkerDuration



  public override
  string
                  GetMarkerProperty(uint index, string tagName)
  {
    return MasterObject().GetMarkerProperty(index, tagName);
  } //<< GetMarkerProperty



  public override
  IDocumentInstance
                  GetDocument() 
  {
    // The document passed to the constructor; null for a snapshot built from an id alone.
    return _document;
  } //<< GetDocument



  public override
  ngObject
                  MasterObject()
  {
    return _pNGObject;
  } //<< MasterObject



  protected override
  object
                  OnCustomCast(System.Type type)
  {
    // No custom casts by default; a subclass overriding this should override OnTryCustomCast to
    // match.
    return null;
  } //<< OnCustomCast



  protected override
  bool
                  OnTryCustomCast(System.Type type)
  {
    return false;
  } //<< OnTryCustomCast



  [return: MarshalAs(UnmanagedType.U1)]
  protected virtual
  bool
                  FindExistingInterface<T>()
  {
    // The found listener is discarded and only the bool is used, but a dead entry for T is still
    // removed by the lookup.
    WeakListenerByKeyInvoker<System.Type,CObjectChangedArgs>.IWeakListener dummy = null;
    return _activeInterfaces.TryGetKeyHandler(typeof(T),ref dummy);
  } //<< FindExistingInterface



  [return: MarshalAs(UnmanagedType.U1)]
  protected virtual
  bool
                  CanCreateInterface<T>()
  {
    // TestResult starts false, so the answer is false unless something sets it during Invoke.
    CFactoryArgs args = new CFactoryArgs();

    args.Master     = this;
    args.TestOnly   = true;
    args.TestResult = false;
    args.Type       = typeof(T);

    _interfaceImplementations.Invoke(typeof(T), args);

    return args.TestResult;
  } //<< CanCreateInterface



  protected virtual
  T CreateInterface<T>()
  {
    CFactoryArgs args = new CFactoryArgs();

    args.Master     = this;
    args.TestOnly   = false;
    args.TestResult = false;
    args.Type       = typeof(T);

    _interfaceImplementations.Invoke(typeof(T),args);

    // res is null when the factory leaves Instance unset, and then the cache is not touched. A
    // built instance must be both a T and an IWeakListener, as the two casts require; every
    // CProxyObjectSnapshot satisfies the second.
    T res = (T) args.Instance;
    // Caching here lets As reuse the proxy and is also what connects it to changes: only proxies
    // in _activeInterfaces receive OnWeakNotification from OnWeakEvent.
    if (res != null)
      _activeInterfaces.SetKeyHandler(typeof(T),
                                      (WeakListenerByKeyInvoker<System.Type,CObjectChangedArgs>.IWeakListener) res);

    return res;
  } //<< CreateInterface



  protected override
  void
                  OnNGObjectChanged()
  {
  } //<< OnNGObjectChanged



  protected override
  void
                  OnNGObjectDeleted()
  {
  } //<< OnNGObjectDeleted



  /// <summary>
  /// Adds this master as an observer of the wrapper's Changed event, which is how OnWeakEvent gets
  /// called. It runs from the constructor, so an override executes before the body of any derived
  /// constructor.
  /// </summary>
  protected virtual void RegisterRTObjectWrapper(INotifyingRTObjectWrapper wrapper)
  {
      wrapper.Changed.Add(this);
  }




  [return: MarshalAs(UnmanagedType.U1)]
  protected override
  bool
                  CheckState()
  {
    return base.CheckState();
  }

} //<< class CMasterObjectSnapshot



/// <summary>
/// Base of typed views built on a master. It keeps the master strongly in _masterSnapshot and
/// answers identity, version and cast questions by forwarding to it. It implements IWeakListener so
/// the master can pass it changes once CreateInterface has cached it.
/// </summary>
public abstract class
  CProxyObjectSnapshot
  :
  CObjectSnapshot,
  WeakListenerByKeyInvoker<System.Type,
                              CObjectChangedArgs>.IWeakListener
{
  protected CObjectSnapshot _masterSnapshot;

  

  private
  CProxyObjectSnapshot()
  {}
  
  

  public
  CProxyObjectSnapshot(CObjectSnapshot master)
  {
    bool ok = false;

    try
    {
      // Strong reference: as long as a proxy is reachable, its master is too.
      _masterSnapshot = master;
      ok = true;
    }
    finally
    {
      if (!ok)
        base
              .Dispose(true);
    }
  } //<< CProxyObjectSnapshot::CProxyObjectSnapshot



  /// <summary>
  /// The factory work of a proxy type, for its registered FactoryMethod: a test answers whether
  /// the master's object offers the native interface TRti; else the proxy is built on the master
  /// (none when the object does not offer it).
  /// </summary>
  protected static
  void
                  CreateProxy<TRti>(CFactoryArgs args, System.Func<CObjectSnapshot, CProxyObjectSnapshot> create)
    where TRti : IRTObjectWrapper
  {
    // Both modes first check that the native object exists and offers TRti. In test mode that
    // check is the whole answer; in build mode create runs only when it passed. For an object
    // without TRti the test answers false and the build leaves Instance null, so the master's As
    // returns null.
    ngObject obj = args.Master.MasterObject();
    bool offered = obj != null && obj.As<TRti>(true) != null;

    if (args.TestOnly)
      args.TestResult = offered;
    else if (offered)
      args.Instance = create(args.Master);
  } //<< CreateProxy



  
  public override
  T
                  As<T>()
  {
    // Casting goes through the master, so As on a proxy can return the master itself, a sibling
    // proxy, or this proxy when it is the one cached for T.
    return _masterSnapshot.As<T>();
  } //<< As



  [return: MarshalAs(UnmanagedType.U1)]
  public override bool
                  Is<T>()
  {
    return _masterSnapshot.Is<T>();
  } //<< Is



  public override
  bool
                  IsVersioned
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      return _masterSnapshot.IsVersioned;
    } //<< IsVersioned::get
  } //<< IsVersioned
  
  

  public override
  ID
                  ObjectId
  {
    get { return _masterSnapshot.ObjectId; }
  } //<< ObjectId() 
  
  

  public override
  ChangeCount
                  ObjectVersion
  {
    get { return _masterSnapshot.ObjectVersion; }
  } //<< ObjectVersion
  

  public override
  uint
                  DocumentVersion
  {
    get { return _masterSnapshot.DocumentVersion; }
  } //<< DocumentVersion



  public override
  uint
                  DocumentInstanceId
  {
    get
    {
      return _masterSnapshot.DocumentInstanceId;
    } //<< DocumentInstanceId::get
  } //<< DocumentInstanceId
  

  public override
  int
                  OwningThreadId
  {
    get
    {
      return _masterSnapshot.OwningThreadId;
    } //<< OwningThreadId::get
  } //<< OwningThreadId
  

  public override
  bool
                  Valid
  {
    [return: MarshalAs(UnmanagedType.U1)]
    get
    {
      // Validity is the master's; this proxy's own base state is not consulted here.
      return _masterSnapshot.Valid;
    } //<< Valid::get
  } //<< Valid
  

  public override
  string
                  Name
  {
    // Names, metadata and markers come from the native object through the master's MasterObject(),
    // while ObjectType goes through the master snapshot.
    get { return MasterObject().Name; }
  } //<< Name
  

  public override
  string
                  UniqueName                  
  {
    get { return MasterObject().UniqueName; }
  } //<< UniqueName
  

  public override
  ObjectType
                  ObjectType
  {
    get { return _masterSnapshot.ObjectType; }
  } //<< ObjectType



  public override
  string
                  GetMetadata(string tagName)
  {
    return MasterObject().GetMetadata(tagName);
  } //<< GetMetadata



  public override
  uint
                  GetNumberOfMarkers()
  {
    return MasterObject().GetNumberOfMarkers();
  } //<< GetNumberOfMarkers



  public override
  MTime
                  GetMarkerPosition(uint index)
  {
    return MasterObject().GetMarkerPosition(index);
  } //<< GetMarkerPosition



  public override
  MTime
                  GetMarkerDuration(uint index)
  {
    return MasterObject().GetMarkerDuration(index);
  } //<< GetMarkerDuration



  public override
  string
                  GetMarkerProperty(uint index, string tagName)
  {
    return MasterObject().GetMarkerProperty(index, tagName);
  } //<< GetMarkerProperty



  public override IDocumentInstance
                  GetDocument() 
  {
    return _masterSnapshot.GetDocument();
  } //<< GetDocument



  public override
  ngObject
                  MasterObject()
  {
    return _masterSnapshot.MasterObject();
  } //<< MasterObject



  protected override
  object
                  OnCustomCast(System.Type type)
  {
    return null;
  } //<< OnCustomCast



  [return: MarshalAs(UnmanagedType.U1)]
  protected override
  bool
                  OnTryCustomCast(System.Type type)
  {
    return false;
  } //<< OnTryCustomCast



  protected override
  void
                  OnNGObjectChanged()
  {
  } //<< OnNGObjectChanged



  protected override
  void
                  OnNGObjectDeleted()
  {
  } //<< OnNGObjectDeleted



  /// <summary>
  /// The master passes on its object's change: a deletion or any other change.
  /// </summary>
  public virtual
  void
                  OnWeakNotification(CObjectChangedArgs args)
  {
    // Called from the master's InvokeAll, which swallows any exception thrown by the hooks below.
    // Mirrors the master's dispatch: Deleted goes to OnNGObjectDeleted, every other kind to
    // OnNGObjectChanged.
    if ((Braveren.TaltaNia.ObjectChangeType)args.ObjectChangeType == Braveren.TaltaNia.ObjectChangeType.Deleted)
      OnNGObjectDeleted();
    else
      OnNGObjectChanged();
  } //<< OnWeakNotification



  [return: MarshalAs(UnmanagedType.U1)]
  protected override
  bool
                  CheckState()
  {
    return base.CheckState();
  } //<< CheckState



  protected virtual
  NGID
                  _ObjectId
  {
    // Casts the master's ObjectId to NGID; a CMasterObjectSnapshot stores its id as NGID.
    get { return (NGID)_masterSnapshot.ObjectId; }
  } //<< _ObjectId



  /// <summary>
  /// The object's compile interface, from which its pictures and waveform are made.
  /// </summary>
  protected unsafe
  CompileHandle
                  GetCompile()
  {
    CompileHandle compile = new CompileHandle();
    // A new handle is created and bound to the native object on every call; nothing is cached.
    compile.Bind((vfcore.ChannelHandle*)(void*)MasterObject());
    return compile;
  } //<< GetCompile



  /// <summary>
  /// Asks the thumbnail cache for the object's picture at the parameters' position and marks, made
  /// from its compile interface.
  /// </summary>
  protected
  ICacheRequest
                  RequestThumbnail(ICacheDataTarget target, ImageParameters parameters, ThumbnailRequestOptions options, object state)
  {
    CheckState();
    ThumbnailInfo_ICompile info = new ThumbnailInfo_ICompile(GetCompile());
    info._position = parameters.Position;
    info._markIn = parameters.MarkIn;
    info._markOut = parameters.MarkOut;
    info._DebugName = GetType().Name;
    // Width and Height are cast to int for the cache properties.
    ThumbnailProperties reqProps = new ThumbnailProperties((int)parameters.Width, (int)parameters.Height, true, null, null, parameters.SquarePixels);
    // Aspect preservation follows the SquarePixels option flag, while parameters.SquarePixels is
    // passed separately into the properties above.
    CacheOptions cacheOptions = (options & ThumbnailRequestOptions.SquarePixels) == ThumbnailRequestOptions.SquarePixels ? CacheOptions.PreserveAspectRatio : CacheOptions.None;
    // Only the Asynchronous flag selects the async path, and priority and state are used only
    // there. E.g. Asynchronous|HighPriority gives RequestDataAsync at High priority, while
    // HighPriority alone gives a plain synchronous RequestData.
    if ((options & ThumbnailRequestOptions.Asynchronous) == ThumbnailRequestOptions.Asynchronous)
    {
      CacheRequestPriority prio = (options & ThumbnailRequestOptions.HighPriority) == ThumbnailRequestOptions.HighPriority ? CacheRequestPriority.High : CacheRequestPriority.Normal;
      return Caches.ThumbnailCache.RequestDataAsync(info, target, reqProps, prio, cacheOptions, state);
    }
    return Caches.ThumbnailCache.RequestData(info, target, reqProps, cacheOptions);
  } //<< RequestThumbnail



  /// <summary>
  /// The document's object under the id, as T; null when the id is invalid.
  /// </summary>
  protected
  T
                  GetDocumentObjectOrNull<T>(NGID id)
    where T : class
  {
    // The id is checked before the lookup, so an invalid id never reaches GetObject.
    return id.IsInvalid() ? null : GetDocument().GetObject(id).As<T>();
  } //<< GetDocumentObjectOrNull

} //<< class CProxyObjectSnapshot



internal
partial class
  CIAccessProperty
  :
  CProxyObjectSnapshot,
  Braveren.TaltaNia.IAccessProperty
{
  /// <summary>
  /// Native interface fetched in the constructor and set to null when the object is deleted or the
  /// interface reports invalid.
  /// </summary>
  private rtiRetrieveProperty _rtiRetrieveProperty;

  /// <summary>
  /// The native interface is fetched from the master's object here; if that throws, the base part
  /// is disposed and the exception still propagates.
  /// </summary>
  public
  CIAccessProperty(CObjectSnapshot master)
    :
    base(master)
  {
    bool ok = false;

    try
    {
      _rtiRetrieveProperty =
        MasterObject().As<rtiRetrieveProperty>();

      ok = true;
    }
    finally
    {
      if (!ok)
        base
              .Dispose(true);
    }
  } //< CIAccessProperty::CIAccessProperty



  /// <summary>
  /// On each change the cached interface is checked: an invalid one is dropped and the proxy
  /// invalidated, while a live one stays in use. Trace lines are written only when their debug
  /// level is active.
  /// </summary>
  protected override
  void
                  OnNGObjectChanged()
  {
    // check if the WB object is still alive, otherwise NULL the required rtifs
    if (!_rtiRetrieveProperty.IsValid())
    {
      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
        Braveren.AppFramework.DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!", GetType().FullName);

      _rtiRetrieveProperty = null;
      Invalidate();
    }
    else
    {
      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
        Braveren.AppFramework.DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.", GetType().FullName);
    } //<< if Valid Rtif

    base.OnNGObjectChanged();
  } //<< OnNGObjectChanged()



  /// <summary>
  /// A deletion only drops the interface; unlike the invalid case on change, it calls neither
  /// Invalidate nor the base hook.
  /// </summary>
  protected override
  void
                  OnNGObjectDeleted()
  {
    _rtiRetrieveProperty = null;
  } //<< OnNGObjectDeleted()

} //<< class CIAccessProperty



/// <summary>
/// Proxy answering clip in, out and duration from the native rtiRawClip interface, following the
/// same fetch, check and drop rules as the other proxies.
/// </summary>
internal
  class
  CIBaseClip
  :
  CProxyObjectSnapshot,
  Braveren.TaltaNia.IBaseClip
{
  /// <summary>
  /// Public field with the same lifecycle: fetched in the constructor, nulled on deletion or when
  /// it reports invalid.
  /// </summary>
  public rtiRawClip _rtiRawClip;

  public
  CIBaseClip(CObjectSnapshot master)
    :
    base(master)
  {
    bool ok = false;

    try
    {
      _rtiRawClip =
        MasterObject().As<rtiRawClip>();

      ok = true;
    }
    finally
    {
      if (!ok)
        base
              .Dispose(true);
    }
  } //<< CIBaseClip::CIBaseClip



  protected override
  void
                  OnNGObjectChanged()
  {
    // check if the WB object is still alive, otherwise NULL the required rtifs
    if (!_rtiRawClip.IsValid())
    {
      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
        Braveren.AppFramework.DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!", GetType().FullName);
      
      _rtiRawClip = null;
      Invalidate();
    }
    else
    {
      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
        Braveren.AppFramework.DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.", GetType().FullName);
    } //<< if Valid Rtif

    base.OnNGObjectChanged();
  } //<< OnNGObjectChanged()



  protected override
  void
                  OnNGObjectDeleted()
  {
    _rtiRawClip = null;
  } //<< OnNGObjectDeleted()



  public virtual
  MTime
                  ClipIn              
  {

    get {
        // At most one log call per read: the level-4 check wins, and the level-3 call runs only
        // when level 4 is inactive. CheckState then runs before the native read.
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 4))
          Braveren.AppFramework.DebugLog.LogFunc(341, 4, "CIBaseClip::ClipIn::get");
        else if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 3))
          Braveren.AppFramework.DebugLog.LogFunc(341, 3, "CIBaseClip::ClipIn::get");

        CheckState();
        return _rtiRawClip.GetClipIn();
    }
  
  } //<< CIBaseClip::ClipIn



  public virtual
  MTime
                  ClipDuration
  {
    get
    {
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 4))
          Braveren.AppFramework.DebugLog.LogFunc(341, 4, "CIBaseClip::ClipDuration::get");
        else if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 3))
          Braveren.AppFramework.DebugLog.LogFunc(341, 3, "CIBaseClip::ClipDuration::get");

        CheckState();
        return _rtiRawClip.GetClipDuration();
    }
  } //<< CIBaseClip::ClipDuration



  public virtual
  MTime
                  ClipOut             
  {

    get {
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 4))
          Braveren.AppFramework.DebugLog.LogFunc(341, 4, "CIBaseClip::ClipOut::get");
        else if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 3))
          Braveren.AppFramework.DebugLog.LogFunc(341, 3, "CIBaseClip::ClipOut::get");

      CheckState();
      return _rtiRawClip.GetClipOut();
    }
  
  } //<< CIBaseClip::ClipOut
    

  /// <summary>
  /// The factory registered for this proxy's interface: built when the object offers rtiRawClip.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    // The lambda lets CreateProxy build this concrete type without knowing its constructor.
    CreateProxy<rtiRawClip>(args, master => new CIBaseClip(master));
  }
} //<< class CIBaseClip



/// <summary>
/// Proxy reading suggested thumbnail positions from rtiSuggestDuration. Unlike the CIBaseClip
/// getters, these reads call CheckState neither first nor at all.
/// </summary>
internal
class
  CISuggestions
  :
  CProxyObjectSnapshot,
  Braveren.TaltaNia.ISuggestions
{
  private rtiSuggestDuration _rtiSuggestions;

  public
  CISuggestions(CObjectSnapshot master)
    :
    base(master)
  {
    bool ok = false;

    try
    {
      _rtiSuggestions =
        MasterObject().As<rtiSuggestDuration>();

      ok = true;
    }
    finally
    {
      if (!ok)
        base
              .Dispose(true);
    }
  } //< CISuggestions::CISuggestions



  protected override
  void
                  OnNGObjectChanged()
  {
    // check if the WB object is still alive, otherwise NULL the required rtifs
    if (!_rtiSuggestions.IsValid())
    {
      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
        Braveren.AppFramework.DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!", GetType().FullName);

      _rtiSuggestions = null;
      Invalidate();
    }
    else
    {
      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
        Braveren.AppFramework.DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.", GetType().FullName);
    } //<< if Valid Rtif

    base.OnNGObjectChanged();
  } //<< OnNGObjectChanged()



  protected override
  void
                  OnNGObjectDeleted()
  {
    _rtiSuggestions = null;
  } //<< OnNGObjectDeleted()



  public virtual
  MTime
                  GetThumbnailPosition()
  {
    return _rtiSuggestions.GetThumbnailPosition();
  } //<< GetThumbnailPosition



  public virtual
  MTime
                  GetThumbnailInPosition()
  {
    return _rtiSuggestions.GetThumbnailInPosition();
  } //<< GetThumbnailInPosition



  public virtual
  MTime
                  GetThumbnailOutPosition() 
  {
    return _rtiSuggestions.GetThumbnailOutPosition();
  } //<< GetThumbnailOutPosition



  [return: MarshalAs(UnmanagedType.U1)]
  public virtual
  bool
                  IsInterfaceValid()
  {
    // The null-conditional makes a dropped interface read as false: null?.IsValid() yields null,
    // and null == true is false, so calling this after a deletion does not throw.
    return
      _rtiSuggestions?.IsValid() == true;
  } //<< IsInterfaceValid()


  /// <summary>
  /// The factory registered for this proxy's interface: built when the object offers rtiSuggestDuration.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    CreateProxy<rtiSuggestDuration>(args, master => new CISuggestions(master));
  }
} //<< class CISuggestions



internal
partial class
  CICategories
  :
  CProxyObjectSnapshot,
  Braveren.TaltaNia.ICategories
{
  /// <summary>
  /// Public field holding the native categories interface, with the same rules as the other
  /// proxies: fetched in the constructor and nulled on deletion or when it reports invalid.
  /// </summary>
  public rtiGetCategories   _rtiGetCategories;

  public
  CICategories(CObjectSnapshot master)
    :
    base(master)
  {
    bool ok = false;
    
    try
    {
      _rtiGetCategories =
        MasterObject().As<rtiGetCategories>();

      ok = true;
    }
    finally
    {
      if (!ok)
        base
              .Dispose(true);
    }
  } //<< CICategories::CICategories



  /// <summary>
  /// Same check as the other proxies: an invalid interface is dropped and the proxy invalidated
  /// before the base hook runs.
  /// </summary>
  protected override
  void
                  OnNGObjectChanged()
  {
    // check if the WB object is still alive, otherwise NULL the required rtifs
    if (!_rtiGetCategories.IsValid())
    {
      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
        Braveren.AppFramework.DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!", GetType().FullName);

      _rtiGetCategories = null;
      Invalidate();
    }
    else
    {
      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
        Braveren.AppFramework.DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.", GetType().FullName);
    } //<< if Valid Rtif

    base.OnNGObjectChanged();
  } //<< OnNGObjectChanged()



  protected override
  void
                  OnNGObjectDeleted()
  {
    _rtiGetCategories = null;
  } //<< OnNGObjectDeleted()

} //<< class CICategories



// eof "Observers.cs"
