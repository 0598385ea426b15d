/*
 * Wraps a native engine document for managed callers: the state and versioning queries read the
 * root object behind _pDoc, while object lookup goes through two per-instance caches of weak
 * references keyed by NGID. GetNGObject fills _ngObjects with engine object wrappers, and
 * GetObject builds snapshots on top of those and keeps them in _interfaces, so a live wrapper is
 * handed out again instead of being rebuilt. CVersionedDocument registers each instance with the
 * notification manager for its document id, turns notifications into the Changed and Stored
 * events, forwards per-object change callbacks to live ngObject wrappers, and can sweep dead
 * entries out of both caches. Dispose releases the base, then the root object handle, then the
 * document handle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

#pragma warning disable 0414
#pragma warning disable 0067
// The actual implementation of the IDocumentInstance interface.
// It is a base class of the Document classes, and provides
// the functionality around managment of the pWCPNG derived objects
//
  public abstract partial class CDocument : CExternalInterface, Braveren.TaltaNia.IDocument, IDocumentInstance
  {
    /// <summary>
    /// Base documents have no command context and return null; CVersionedDocument overrides this
    /// with a new DocumentCommandContext on each call.
    /// </summary>
    public virtual CommandContext Context
    {
      get
      {
        return null;
      }
    }

    public virtual event System.EventHandler<Braveren.TaltaNia.DocumentChangedEventArgs> Changed;
    /// <summary>
    /// Copies the delegate to a local first, so a handler removed on another thread between the
    /// null check and the call cannot leave a null to invoke; with no subscribers nothing happens.
    /// </summary>
    protected virtual void raise_Changed(object sender, Braveren.TaltaNia.DocumentChangedEventArgs e)
    {
      System.EventHandler<Braveren.TaltaNia.DocumentChangedEventArgs> handler = this.Changed;
      if (handler != null)
      {
        handler(sender, e);
      }
    }

    public virtual event System.EventHandler<Braveren.TaltaNia.DocumentStoredEventArgs> Stored;
    /// <summary>
    /// Same pattern as raise_Changed; the sender is passed through unchanged, and
    /// CVersionedDocument passes itself.
    /// </summary>
    protected virtual void raise_Stored(object sender, Braveren.TaltaNia.DocumentStoredEventArgs e)
    {
      System.EventHandler<Braveren.TaltaNia.DocumentStoredEventArgs> handler = this.Stored;
      if (handler != null)
      {
        handler(sender, e);
      }
    }

    /// <summary>
    /// The base has no name and returns an empty string, never null.
    /// </summary>
    public virtual string Name
    {
      get
      {
        return "";
      }
    }

    /// <summary>
    /// Asks the root object whether it changed, using the same native check as IsChangedFromVersion
    /// but with a fixed version argument.
    /// </summary>
    public unsafe virtual bool Modified
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get
      {
        // GC.KeepAlive keeps this document reachable until the native call has returned, so it
        // cannot be collected and its handles released while the raw pointer from _pDoc is still
        // in use; the same pairing follows each native call in this file.
        bool ret_val = this._pDoc.Obj()->GetRootObject()->isModified(4294967295);
        System.GC.KeepAlive(this);
        return ret_val;
      }

    }


    public unsafe virtual bool IsReadOnly
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get
      {
        bool ret_val = this._pDoc.Obj()->GetRootObject()->isReadOnly();
        System.GC.KeepAlive(this);
        return ret_val;
      }

    }


    /// <summary>
    /// Reports Valid, with no call into the engine.
    /// </summary>
    public virtual bool IsValid
    {
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      get
      {
        return Valid;
      }
    }

    /// <summary>
    /// The version number the root object is working on now, as the engine reports it.
    /// </summary>
    public unsafe virtual uint DocumentVersion
    {
      get
      {
        uint ret_val = this._pDoc.Obj()->GetRootObject()->getWorkingVersion();
        System.GC.KeepAlive(this);
        return ret_val;
      }

    }


    /// <summary>
    /// Taken from the shared counter in the constructor, so it differs between instances even when
    /// DocumentId is the same.
    /// </summary>
    public virtual uint InstanceId
    {
      get
      {
        return _instanceId;
      }
    }

    /// <summary>
    /// The managed id of the thread that ran the constructor, recorded once.
    /// </summary>
    public virtual int OwningThreadId
    {
      get
      {
        return _threadId;
      }
    }

    public virtual uint DocumentId
    {
      get
      {
        return _docId;
      }
    }

    /// <summary>
    /// The base reports no changes and returns a new empty list on each call.
    /// </summary>
    public virtual System.Collections.Generic.List<Braveren.TaltaNia.ObjectChangedInfo> Refresh()
    {
      return new System.Collections.Generic.List<Braveren.TaltaNia.ObjectChangedInfo>();
    }
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public unsafe virtual bool IsChangedFromVersion(System.UInt32 version)
    {
      bool ret_val = this._pDoc.Obj()->GetRootObject()->isModified(version);
      System.GC.KeepAlive(this);
      return ret_val;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public unsafe virtual bool SetVersionProtection(System.UInt32 version, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bProtected)
    {
      // Passes the version and the flag straight to the root object and returns its result.
      bool ret_val = this._pDoc.Obj()->GetRootObject()->setVersionProtection(version, bProtected);
      System.GC.KeepAlive(this);
      return ret_val;
    }

    public unsafe virtual uint GetPreviousVersion()
    {
      uint ret_val = this._pDoc.Obj()->GetRootObject()->getPreviousVersion();
      System.GC.KeepAlive(this);
      return ret_val;
    }

    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public unsafe virtual bool PurgeBetween(System.UInt32 purgeAfterVersion, System.UInt32 purgeBeforeVersion)
    {
      // Both bounds go to the engine unchanged; which versions count as lying between them is
      // decided there.
      bool ret_val = this._pDoc.Obj()->GetRootObject()->purgeBetween(purgeAfterVersion, purgeBeforeVersion);
      System.GC.KeepAlive(this);
      return ret_val;
    }

    /// <summary>
    /// Returns the cached snapshot for objectId while its wrapper is alive and still Valid;
    /// otherwise drops the stale entry, fetches the engine object through GetNGObject, wraps it
    /// with ObjectSnapshotFactory and caches a weak reference to the new snapshot. Returns null,
    /// without caching, when the document has no object at that id. Each stage is timed and written
    /// to the debug log.
    /// </summary>
    public virtual Braveren.TaltaNia.IObjectSnapshot GetObject(Braveren.TaltaNia.ID objectId)
    {
      NGID NGObjectId = ((NGID)(objectId));

      CheckState();

      System.WeakReference objectReference = null;

      System.Diagnostics.Stopwatch w = (new System.Diagnostics.Stopwatch());
      w.Start();

      Braveren.TaltaNia.IObjectSnapshot retObject;
      var startTick = w.ElapsedTicks;

      var lastTick = w.ElapsedTicks;

      // A cached entry fails in three ways: a collected weak reference, a null target, or a
      // snapshot no longer Valid; each removes the key, which the Add further down needs because
      // Dictionary.Add throws on a key already present.
      if (_interfaces.TryGetValue(NGObjectId, out objectReference))
      {    
        if (objectReference.IsAlive)
        {
          retObject = ((Braveren.TaltaNia.IObjectSnapshot)(objectReference.Target));
          if (retObject != null)
          {
            if (retObject.Valid)
            {
                w.Stop();
                // Ticks become microseconds as ticks * 1,000,000 / Frequency: with a 10 MHz
                // Frequency, 2,500 ticks give 250 us. Multiplying first matters, since 2,500 /
                // 10,000,000 in integer division is already 0.
                object[] cacheArgs = {(int) (((((((w.ElapsedTicks - lastTick) * 1000000L))) ) / Stopwatch.Frequency) ) };
                Braveren.AppFramework.DebugLog.Traceln( Users.Martin, Levels.Warning, "IDocumentInstance::GetObject - Cache took {0} us", cacheArgs );
                return retObject;
            }
            else
            {
              _interfaces.Remove(NGObjectId);
            }
          }
          else
          {
            // We should never get here - somethign just removed the reference
            // behind our back - clean it up
            _interfaces.Remove(NGObjectId);
          }
        }
        else
        {
          // We should never get here because we should always have a live object
          // becaue when the pWCPNG object is deleted the reference should have been
          // cleaned up elsewhere
          _interfaces.Remove(NGObjectId);
        }
      }

          // Reached only on a cache miss; measures the lookup since lastTick, which was taken
          // right after the watch started.
          object[] searchArgs = {(int) (((((((w.ElapsedTicks - lastTick) * 1000000L))) ) / Stopwatch.Frequency) ) };
          Braveren.AppFramework.DebugLog.Traceln( Users.Martin, Levels.Warning, "IDocumentInstance::GetObject - Search IObjectSnapshot took {0} us", searchArgs );

      lastTick = w.ElapsedTicks;

      // Get the ng Object from the object manager
      ngObject ngObject = GetNGObject(objectId);
      // A missing engine object yields null and leaves _interfaces untouched, so the next call
      // searches again.
      if (ngObject == null)
      {
        retObject = null;
      }
      else
      {
        // Wrap the ng Object

        retObject = ObjectSnapshotFactory.Create(this, ngObject);
            object[] factoryArgs = {(int) (((((((w.ElapsedTicks - lastTick) * 1000000L))) ) / Stopwatch.Frequency) ) };
            Braveren.AppFramework.DebugLog.Traceln( Users.Martin, Levels.Warning, "IDocumentInstance::GetNGObject - Factory took {0} us", factoryArgs );

        lastTick = w.ElapsedTicks;
        // The key is absent here: any entry found above was either returned or removed.
        _interfaces.Add(NGObjectId, new WeakReference(retObject));
            object[] addArgs = {(int) (((((((w.ElapsedTicks - lastTick) * 1000000L))) ) / Stopwatch.Frequency) ) };
            Braveren.AppFramework.DebugLog.Traceln( Users.Martin, Levels.Warning, "IDocumentInstance::GetNGObject - Add to Interfaces took {0} us", addArgs );

        lastTick = w.ElapsedTicks;
      }
          // Unlike the stage timings this measures from startTick, so it covers the whole call on
          // the miss path.
          object[] recreateArgs = {(int) (((((((w.ElapsedTicks - startTick) * 1000000L))) ) / Stopwatch.Frequency) ) };
          Braveren.AppFramework.DebugLog.Traceln(Users.Martin, Levels.Error, "IDocumentInstance::GetObject - Recreate took {0} us", recreateArgs);

      lastTick = w.ElapsedTicks;
      return retObject;
    }

    /// <summary>
    /// The root object's id is formed from the document id alone.
    /// </summary>
    public virtual Braveren.TaltaNia.ID RootObjectId
    {
      get
      {
        return new NGID(_docId);
      }
    }


    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public unsafe virtual bool SetVersionAbsolute(System.UInt32 uVersionID, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bMatch)
    {
      bool ret_val = this._pDoc.Obj()->GetRootObject()->setVersionAbsolute(uVersionID, bMatch);
      System.GC.KeepAlive(this);
      return ret_val;
    }

    /// <summary>
    /// The file the engine opened the document from or saved it to; empty for a document that has
    /// none.
    /// </summary>
    public unsafe virtual string FileName
    {
      get
      {
        // A null from the engine becomes an empty string, so callers never see null.
        string fileName = NativeMethods.GetDocumentFileName(this._pDoc.Obj());
        System.GC.KeepAlive(this);
        return fileName ?? "";
      }
    }

    /// <summary>
    /// Whether the document holds a creative element that the licence keeps locked; the engine asks
    /// the module's CreativeElementsPixie for each one it uses.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public unsafe virtual bool HasLockedContent()
    {
      bool ret_val = NativeMethods.HasLockedContent(this._pDoc.Obj());
      System.GC.KeepAlive(this);
      return ret_val;
    }

    /// <summary>
    /// The media the document uses, from the engine's used-media list of the document.
    /// </summary>
    public unsafe virtual Braveren.TaltaNia.IMediaContainer GetUsedMedia()
    {
      // A new handle and container are built on every call, and the used-media list is fetched
      // from the engine each time.
      UsedMediaListHandle usedMedia = new UsedMediaListHandle();
      usedMedia.op_Assign(NativeMethods.GetUsedMediaList(this._pDoc.Obj()));
      System.GC.KeepAlive(this);
      return new CUsedMediaContainer(usedMedia);
    }

    /// <summary>
    /// The engine object at the id's path, wrapped once per document instance while the wrapper
    /// lives; null when the document holds no object there.
    /// </summary>
    public unsafe virtual ngObject GetNGObject(Braveren.TaltaNia.ID objectId)
    {
      NGID id = (NGID)objectId;
      CheckState();

      System.WeakReference reference;
      // A hit is used only while its target is still alive; a collected entry is removed so the
      // Add below, which throws on duplicates, can insert the key again.
      if (_ngObjects.TryGetValue(id, out reference))
      {
        ngObject cached = reference.Target as ngObject;
        if (cached != null)
        {
          return cached;
        }
        _ngObjects.Remove(id);
      }

      // Asks the engine by document id and object path; null means no object there, and nothing is
      // cached, so a later call asks again.
      CPNGObject* pObject = Module1.GetDocumentObject(_docId, id.ObjPath);
      if (pObject == null)
      {
        return null;
      }

      // Weak references let a wrapper be collected once no caller holds it; ObjectChangedCallback
      // can reach only wrappers still alive in this cache.
      ngObject obj = new ngObject(pObject, id);
      _ngObjects.Add(id, new System.WeakReference(obj));
      return obj;
    }

    /// <summary>
    /// Creates both caches and records the creating thread. Interlocked.Increment on the static
    /// counter gives each instance its own id even when documents are created on several threads at
    /// once; the first instance gets 1.
    /// </summary>
    protected CDocument()
    {
      _interfaces = new System.Collections.Generic.Dictionary<NGID, System.WeakReference>();
      _ngObjects = new System.Collections.Generic.Dictionary<NGID, System.WeakReference>();
      _threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
      _instanceId = (uint)System.Threading.Interlocked.Increment(ref _nextInstanceId);
    }

    /// <summary>
    /// A view of the engine document pDoc holds, with its own caches, on the calling thread.
    /// </summary>
    protected unsafe CDocument(ObjectHandle pDoc) : this()
    {
      // The parameterless constructor has already run, so the caches and ids exist before the
      // handle is stored.
      _pDoc = pDoc;
      // The document id is copied once; RootObjectId, GetNGObject and the notification
      // registration use this copy.
      _docId = pDoc.Obj()->DocId;
      // The root object is held in its own handle, which Dispose releases before the document
      // handle.
      _pRootObject = new NativeRootObject();
      _pRootObject.op_Assign(pDoc.Obj()->GetRootObject());
    }

    #region My Code Section

    /// <summary>
    /// Hands out the same handle this document disposes, so it stays usable only until Dispose.
    /// </summary>
    public ObjectHandle GetPWCPNGDocument() { return _pDoc; }

    #endregion


    // Implementation part
    // Dtor for document interface
    //
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      // On an explicit dispose the base runs first, then the root object handle, then the document
      // handle; the nested finally blocks make each later release run even when an earlier one
      // throws.
      if (disposing)
      {
        try
        {
          base.Dispose(true);
        }

        finally
        {
          try
          {
            ((System.IDisposable)this._pRootObject).Dispose();
          }

          finally
          {
            ((System.IDisposable)this._pDoc).Dispose();
          }

        }

      }

      else
      {
        // Without disposing only the base is told; neither handle is touched on this path.
        base.Dispose(false);
      }

    }

    /// <summary>
    /// Owned by this document and released in Dispose; the native queries in this class go through
    /// it.
    /// </summary>
    protected readonly ObjectHandle _pDoc;

    // The associated root object
    //
    protected readonly NativeRootObject _pRootObject;

    /// <summary>
    /// Snapshots handed out by GetObject, weakly held so the cache does not keep them alive.
    /// </summary>
    protected System.Collections.Generic.Dictionary<NGID, System.WeakReference> _interfaces;
    /// <summary>
    /// Engine object wrappers from GetNGObject, weakly held; the snapshots in _interfaces are built
    /// on these.
    /// </summary>
    protected System.Collections.Generic.Dictionary<NGID, System.WeakReference> _ngObjects;

    protected int _threadId;

    /// <summary>
    /// Copied from the engine document at construction and used to build ids and to look up the
    /// engine's objects.
    /// </summary>
    protected uint _docId;
    /// <summary>
    /// Shared by all documents in the process and only changed through Interlocked.Increment.
    /// </summary>
    protected static int _nextInstanceId = 0;

    protected uint _instanceId;
  }

  // The Document Object Class that supports the Versioning interface of the Document instance.
  //
  public class CVersionedDocument : CDocument, INotificationClient, IObjectChangedCallback
  {
    /// <summary>
    /// A new context for this document's id on each call.
    /// </summary>
    public override CommandContext Context
    {
      get
      {
        return new DocumentCommandContext(_docId);
      }
    }

    /// <summary>
    /// Receives the new version, change type and changed objects; traces them when that trace level
    /// is active, then raises Changed with this instance as sender.
    /// </summary>
    public virtual void NotifyChanged(uint version, Braveren.TaltaNia.DocumentChangeType type, System.Collections.Generic.List<Braveren.TaltaNia.ObjectChangedInfo> changeList)
    {
        uint instanceId = _instanceId;
        // In C#'s default unchecked arithmetic this equals 5 + instanceId % 5, so levels run from
        // 5 to 9: id 3 gives (1-0)*5+3 = 8, id 7 gives (1-1)*5+7 = 7, and for id 12 the wrap of
        // 1-2 cancels out and it also gives 7.
        uint traceLevel = (1 - instanceId / 5) * 5 + instanceId;

        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(342, traceLevel))
        {
            object[] traceArgs = {_docId, version, type.ToString(), changeList.Count};
            Braveren.AppFramework.DebugLog.Traceln(342, traceLevel, "CVersionedDocument::NotifyChanged" + " " + " ->  DocumentId: {0} NewDocVersion: {1} Type: {2} ChangeCount: {3}", traceArgs);
        }
        raise_Changed(this, new CDocumentChangedEventArgs(version, type, changeList));
    }

    /// <summary>
    /// Same as NotifyChanged for a stored version, raising Stored with this instance as sender.
    /// </summary>
    public virtual void NotifyStored(uint version)
    {
        uint instanceId = _instanceId;
        uint traceLevel = (1 - instanceId / 5) * 5 + instanceId;

        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(342, traceLevel))
        {
            object[] traceArgs = {_docId, version};
            Braveren.AppFramework.DebugLog.Traceln(342, traceLevel, "CVersionedDocument::NotifyStored" + " " + " ->  DocumentId: {0} NewDocVersion: {1}", traceArgs);
        }
        raise_Stored(this, new CDocumentStoredEventArgs(version));
    }

    /// <summary>
    /// Sweeps both weak-reference caches: dead keys are first gathered into deleteList and removed
    /// after the loop, because removing from a Dictionary while enumerating its Keys throws
    /// InvalidOperationException. Live entries are only traced.
    /// </summary>
    protected void CleanupReferenceCache()
    {
      // Clean up dangling references
      System.Collections.Generic.List<NGID> deleteList = (new System.Collections.Generic.List<NGID>());

      // Headers and removals trace at level 9 and kept entries at level 10, each behind its own
      // check so nothing is built when tracing is off.
      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 9))
      {
          object[] traceArgs = {_docId, _instanceId};
          Braveren.AppFramework.DebugLog.Traceln(341, 9, "CVersionedDocument::CleanupReferenceCache" + " " + "Doc: {0} Instance: {1} Cleaning references", traceArgs);
      }

      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 9))
      {
          object[] traceArgs = {};
          Braveren.AppFramework.DebugLog.Traceln(341, 9, "CVersionedDocument::CleanupReferenceCache" + " " + "  Interfaces:", traceArgs);
      }

      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 9))
      {
          object[] traceArgs = {};
          Braveren.AppFramework.DebugLog.Traceln(341, 9, "CVersionedDocument::CleanupReferenceCache" + " " + "  -------------------", traceArgs);
      }

      // Delete Interface Objects
      foreach (NGID pWCPNGObjectId in _interfaces.Keys)
      {
        // IsAlive false means the target was collected, and only those keys are queued.
        if(!_interfaces[pWCPNGObjectId].IsAlive)
        {
          deleteList.Add(pWCPNGObjectId);
        }
        else
        {
            if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 10))
            {
                object[] traceArgs = {pWCPNGObjectId};
                Braveren.AppFramework.DebugLog.Traceln(341, 10, "CVersionedDocument::CleanupReferenceCache" + " " + "  {0} --> KEEP", traceArgs);
            }
        }
      }

      foreach (NGID ngObjectReferenceId in deleteList)
      {
        // If the object is gone then remove it from our cache
        if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 9))
        {
            object[] traceArgs = {ngObjectReferenceId};
            Braveren.AppFramework.DebugLog.Traceln(341, 9, "CVersionedDocument::CleanupReferenceCache" + " " + "  {0} --> REMOVE", traceArgs);
        }

        _interfaces.Remove(ngObjectReferenceId);
      }

      // The list is reused for the second cache and must be emptied first, or keys dead in
      // _interfaces would be removed from _ngObjects even where the wrapper there is still alive.
      deleteList.Clear();

      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 9))
      {
          object[] traceArgs = {};
          Braveren.AppFramework.DebugLog.Traceln(341, 9, "CVersionedDocument::CleanupReferenceCache" + " " + "  ngObjects:", traceArgs);
      }

      if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 9))
      {
          object[] traceArgs = {};
          Braveren.AppFramework.DebugLog.Traceln(341, 9, "CVersionedDocument::CleanupReferenceCache" + " " + "  -------------------", traceArgs);
      }

      // Delete Object manager references
      foreach (NGID ngObjectReferenceId in _ngObjects.Keys)
      {
        if(!_ngObjects[ngObjectReferenceId].IsAlive)
        {
          deleteList.Add(ngObjectReferenceId);
        }
        else
        {
            if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 10))
            {
                object[] traceArgs = {ngObjectReferenceId};
                Braveren.AppFramework.DebugLog.Traceln(341, 10, "CVersionedDocument::CleanupReferenceCache" + " " + "  {0} --> KEEP", traceArgs);
            }
        }
      }
      foreach (NGID ngObjectReferenceId in deleteList)
      {
          if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 9))
          {
              object[] traceArgs = {ngObjectReferenceId};
              Braveren.AppFramework.DebugLog.Traceln(341, 9, "CVersionedDocument::CleanupReferenceCache" + " " + "  {0} --> REMOVE", traceArgs);
          }

        _ngObjects.Remove(ngObjectReferenceId);
      }
    }

    private CVersionedDocument()
    {
    }

    #region My Code Section

    /// <summary>
    /// The base constructor has already stored the handles; this instance is then registered as a
    /// client of the notification manager for _docId. If registration throws, fSuccess is still
    /// false and the finally releases the handles through CDocument's Dispose, called directly
    /// rather than through this class's override, before the exception propagates.
    /// </summary>
    public CVersionedDocument(ObjectHandle pDocManager) : base(pDocManager)
    {
      bool fSuccess = false;
      try
      {
        NotificationManager.ManagerByDocId(_docId).RegisterClient(this);
        fSuccess = true;
      }
      finally
      {
        if (!fSuccess)
        {
          // Document Instance cannot add references here!
          base.Dispose(true);
        }
      }
    }

    #endregion



    /// <summary>
    /// The engine reports a change of an object of this document: the object's wrapper, if this
    /// instance holds one, hands it on to its interfaces and listeners.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public unsafe virtual bool ObjectChangedCallback(uint* plzObjPath, CPNGObject* cpObject, eObjectChangeType ctype)
    {
      // Builds the id from this document and the native path, in the form _ngObjects is keyed by.
      NGID id = new NGID(_docId, plzObjPath);
      System.WeakReference reference;
      // Only a wrapper still cached and alive is told; an absent or collected one means nothing is
      // done, and a dead entry stays until CleanupReferenceCache.
      if (_ngObjects.TryGetValue(id, out reference))
      {
        ngObject obj = reference.Target as ngObject;
        if (obj != null)
        {
          obj.ObjectChanged((vfcore.ChannelHandle*)cpObject, ctype, null);
        }
      }
      // Returns true in every case, found or not.
      return true;
    }

    private System.Collections.Generic.List<Braveren.TaltaNia.ObjectChangedInfo> _lastRefreshChanges;

    // Implementation part
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
      // Holds nothing of its own to release, so both paths only forward the flag to CDocument.
      if (disposing)
      {
        base.Dispose(true);
      }

      else
      {
        base.Dispose(false);
      }

    }
  }
#pragma warning restore 0414
#pragma warning restore 0067
