using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;

/// <summary>
/// Responsible for creating and tracking IDocument instances and mapping IDocument instances to primary governing composites.
/// </summary>
public partial class DocumentManager : IDocumentManager, IDisposable
{
    public DocumentManager()
    {
        // Maps each open document ID to its entry; every access is made under lock(this).
        _openDocs = new Dictionary<uint, DocumentEntry>();
        // Keyed by thread and document ID, so one document can be tracked separately for each
        // thread that views it.
        _documentInstances = new Dictionary<DocumentKey, List<WeakReference>>();
    }

    private void CloseAllDocuments()
    {
        // Keys are copied to a list first, because CloseDocument may change _openDocs while it is
        // being enumerated.
        lock (this)
        {
            List<uint> list = new List<uint>();
            foreach (uint i in _openDocs.Keys) list.Add(i);
            foreach (uint i in list) CloseDocument(i);
            // Both maps are nulled once everything is closed, so any later lookup on a disposed
            // manager throws rather than returning stale entries.
            _openDocs = null;
            _documentInstances = null;
        }
    }

    /// <summary>
    /// Releases the document manager and closes all open documents.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Gets the <see cref="IDocument"/> identified by the <i>documentId</i> parameter.
    /// </summary>
    /// <param name="documentId">
    /// The unique identifier assigned to the desired document.
    /// </param>
    /// <returns>
    /// The <see cref="IDocument"/> identified by the <i>documentId</i> parameter,
    /// or <b>null</b> if no document with the specified ID is found.
    /// </returns>
    public virtual unsafe IDocument IDocumentManager_GetDocument(uint documentId)
    {
        IDocument result = null;
        DocumentEntry entry = new DocumentEntry();
        lock (this)
        {
            // An unknown ID leaves result as null.
            if (_openDocs.TryGetValue(documentId, out entry))
            {
                ObjectHandle doc = entry._document;
                if (doc == null)
                {
                    result = null;
                }
                else if (!CBarneyModule.IsValidObject((vfcore.CPObjectMemory*)doc.Obj()))
                {
                    result = null;
                }
                else
                {
                    // Each successful call returns a new versioned view, which is registered as a
                    // weak reference so it does not keep the document alive.
                    CVersionedDocument versionedDoc = new CVersionedDocument(doc);
                    AddDocument(versionedDoc);
                    // Keeps the manager reachable until the native call and registration are
                    // finished.
                    GC.KeepAlive(this);
                    return versionedDoc;
                }
                GC.KeepAlive(this);
            }
        }
        return result;
    }

    IDocument IDocumentManager.GetDocument(uint documentId)
    {
        return IDocumentManager_GetDocument(documentId);
    }

    /// <summary>
    /// A description of the document manager.
    /// </summary>
    public virtual string Description
    {
        get
        {
            return "Engine IDocumentInstance Manager";
        }
    }

    /// <summary>
    /// Saves the specified document to its previously specified, if any, output path.
    /// </summary>
    /// <param name="documentId">
    /// The unique identifier assigned to the desired document.
    /// </param>
    /// <returns>
    /// <b>True</b> if the specified document was successfully saved,
    /// or <b>false</b> otherwise.
    /// </returns>
    [return: MarshalAs(UnmanagedType.I1)]
    public unsafe bool SaveDocument(uint documentId)
    {
        // Saves with no path and as not temporary.
        return SaveDocument(documentId, null, false);
    }

    /// <summary>
    /// Closes the specified document.
    /// </summary>
    /// <param name="documentId">
    /// The unique identifier assigned to the desired document.
    /// </param>
    [return: MarshalAs(UnmanagedType.I1)]
    public virtual unsafe bool IDocumentManager_CloseDocument(uint documentId)
    {
        if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
        {
            object[] t = new object[] { documentId };
            DebugLog.LogFunc(341u, 4u, "DocumentManager::IDocumentManager_CloseDocument", t);
        }
        else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
        {
            object[] t = new object[] { };
            DebugLog.LogFunc(341u, 3u, "DocumentManager::IDocumentManager_CloseDocument", t);
        }
        return CloseDocument(documentId);
    }

    bool IDocumentManager.CloseDocument(uint documentId)
    {
        return IDocumentManager_CloseDocument(documentId);
    }

    /// <summary>
    /// Saves the specified document to the specified output path and, optionally, mmoves the document to that path.
    /// </summary>
    /// <param name="documentId">
    /// The unique identifier assigned to the desired document.
    /// </param>
    /// <param name="filePath">
    /// The desired output path.
    /// </param>
    /// <param name="move">
    ///  <b>True</b> to move the document to the specified output path,
    /// or <b>false</b> otherwise.
    /// </param>
    /// <param name="overwrite">
    /// Reserved for future use.  Must be set to <b>false</b>.
    /// </param>
    /// <param name="isTemporary">
    /// Pass <b>true</b> if this document cannot be opened by an external user, else pass <b>false</b> so that an external user can open this document.
    /// </param>
    /// <returns>
    /// <b>True</b> if the specified document was saved successfully,
    /// or <b>false</b> otherwise.
    /// </returns>
    [return: MarshalAs(UnmanagedType.I1)]
    public virtual unsafe bool IDocumentManager_SaveDocument(uint documentId, string filePath, [MarshalAs(UnmanagedType.I1)] bool move, [MarshalAs(UnmanagedType.I1)] bool overwrite, [MarshalAs(UnmanagedType.I1)] bool isTemporary)
    {
        // move and overwrite are passed in but never used; only the path and isTemporary are
        // forwarded.
        return SaveDocument(documentId, filePath, isTemporary);
    }

    bool IDocumentManager.SaveDocument(uint documentId, string filePath, bool move, bool overwrite, bool isTemporary)
    {
        return IDocumentManager_SaveDocument(documentId, filePath, move, overwrite, isTemporary);
    }

    /// <summary>
    /// Queries a document file to determine if it has been edited.
    /// </summary>
    /// <remarks>
    /// The only type of document file implemented is 3dl.  A 3dl document is determined to be edited
    /// if any of the objects within the file do not have an original value.
    /// </remarks>
    /// <param name="file">The name of the file to be checked.</param>
    /// <returns><b>True</b> if the file exists and the file has been modified, else <b>false</b>.</returns>
    [return: MarshalAs(UnmanagedType.I1)]
    public virtual unsafe bool IsDocumentEdited(string file)
    {
        bool edited;
        // The native path string is released when the using block ends, after the native query has
        // returned.
        using (NativeFilePathString mdfilename = new NativeFilePathString(file))
        {
            edited = CBarneyModule.Cpp_IsDocumentEdited(mdfilename.op_Implicit());
        }
        GC.KeepAlive(this);
        return edited;
    }

    /// <summary>
    /// Query file version to determine if the engine needs to convert the file to have correct rotate direction on the output
    /// </summary>
    /// <param name="fileName">Input file path</param>
    [return: MarshalAs(UnmanagedType.I1)]
    public virtual bool NeedConvertRotateDirection(string fileName)
    {
        bool tmp = CBarneyModule.__NeedConvertRotateDirection(fileName);
        GC.KeepAlive(this);
        return tmp;
    }

    /// <summary>
    /// Query whether the document is loaded in memory
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    public bool QueryDocumentOpen(uint documentId)
    {
        lock(this)
            return _openDocs.ContainsKey(documentId);
    }

    /// <summary>
    /// Get the document object by its ID
    /// </summary>
    public ObjectHandle GetDocumentObject(uint docId)
    {
        lock (this)
        {
            DocumentEntry entry = new DocumentEntry();
            if (_openDocs.TryGetValue(docId, out entry))
                return entry._document;
            else
                return null;
        }
    }

    /// <summary>
    /// This method will safely get the named object from the provided document.  It will check whether or not the document is still loaded.
    /// </summary>
    /// <param name="doc">The document instance to act on.</param>
    /// <param name="objectId">The idAsText that represents identity of the object within the DocInstance.</param>
    /// <returns>An object snapshot or null.</returns>
    public static IObjectSnapshot TryGetDocumentObject(IDocumentInstance doc, NGID objectId)
    {
        if (doc == null)
            return null;
        CDocument cDoc = doc as CDocument;
        if (cDoc != null && !cDoc.IsValid)
            return null;
        return doc.GetObject(objectId);
    }

    /// <summary>
    /// Returns the single instance of DocumentManager that a process can have.
    /// </summary>
    public static DocumentManager Instance()
    {
        // This check is not locked, so two threads calling at the same moment can each create an
        // instance. Once Shutdown has run, it always returns null.
        if (_instance == null && !_shutDown) _instance = new DocumentManager();
        return _instance;
    }

    private static bool _shutDown = false;

    /// <summary>
    /// Shuts down the DocumentManager object if there is one running.
    /// </summary>
    public static void Shutdown()
    {
        // The flag is set before disposing so that Instance cannot create a new manager while
        // shutdown is in progress.
        _shutDown = true;
        DocumentManager currentInstance = _instance;
        if (currentInstance != null)
        {
            ((IDisposable)currentInstance).Dispose();
        }
        _instance = null;
    }

    [return: MarshalAs(UnmanagedType.I1)]
    private bool AddDocument(IDocumentInstance doc)
    {
        lock (this)
        {
            // A view is identified by the current managed thread together with the document ID.
            DocumentKey key = new DocumentKey();
            List<WeakReference> instances = null;
            key.threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            // The uint document ID is cast to int for the key; IDs above int.MaxValue become
            // negative but still map uniquely.
            key.docId = (int) doc.DocumentId;

            if (!_documentInstances.TryGetValue(key, out instances))
            {
                instances = new List<WeakReference>();
                _documentInstances.Add(key, instances);
                // The first instance for a key creates its list and always counts as added.
                instances.Add(new WeakReference(doc));
                return true;
            }

            foreach (WeakReference wr in instances)
            {
                // Targets that have been collected read as null and are skipped; their dead
                // references stay in the list.
                IDocumentInstance currInstance = (IDocumentInstance) wr.Target;
                if (currInstance != null && currInstance.InstanceId == doc.InstanceId)
                    // entry already exists, return
                    return false;
            }
            // Returns false only when a live instance with the same InstanceId is already
            // registered under this key.
            instances.Add(new WeakReference(doc));
        }
        return true;
    }

    /// <summary>
    /// Keeps the engine document opened or made as an open document; 0 when the engine gave none.
    /// </summary>
    private unsafe uint AddOpenDocument(vfcore.SessionHandle* document, string filePath)
    {
        if (document == null)
            return 0;

        DocumentEntry entry = new DocumentEntry();
        entry._document = new ObjectHandle(document);
        entry._notifications = new NotificationManager(document->DocId, entry._document);
        entry._filePath = filePath;
        lock (this)
        {
            _openDocs[document->DocId] = entry;
        }
        return document->DocId;
    }

    private unsafe vfcore.SessionHandle* GetOpenDocument(uint documentId)
    {
        ObjectHandle document = GetDocumentObject(documentId);
        return document == null ? null : document.Obj();
    }

    /// <summary>
    /// Closes the document: the manager no longer holds it and the engine lets it go. False for a
    /// document that is not open.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    public unsafe bool CloseDocument(uint documentId)
    {
        DocumentEntry entry;
        lock (this)
        {
            if (!_openDocs.TryGetValue(documentId, out entry))
                return false;
            _openDocs.Remove(documentId);
        }
        if (entry._document != null)
        {
            NativeDocuments.Close(entry._document.Obj());
            // The notice manager leaves the managers' map and lets the handle go.
            entry._notifications.Dispose();
        }
        return true;
    }

    /// <summary>
    /// Saves the document to filePath, or with none to the file it was opened from or last saved to.
    /// A temporary save does not become the document's file.
    /// </summary>
    [return: MarshalAs(UnmanagedType.I1)]
    public unsafe bool SaveDocument(uint documentId, string filePath, bool isTemporary)
    {
        DocumentEntry entry;
        lock (this)
        {
            if (!_openDocs.TryGetValue(documentId, out entry) || entry._document == null)
                return false;
        }
        string target = filePath ?? entry._filePath;
        if (string.IsNullOrEmpty(target))
            return false;
        if (!NativeDocuments.Save(entry._document.Obj(), target, isTemporary))
            return false;
        if (!isTemporary)
            entry._filePath = target;
        return true;
    }

    public virtual bool SaveDocument(ID id, string filePath, bool move, bool overwrite, bool isTemporaty)
    {
        NGID ngId = id as NGID;
        return ngId != null && IDocumentManager_SaveDocument(ngId.GetDocID(), filePath, move, overwrite, isTemporaty);
    }

    /// <summary>
    /// A new view of the open document, as the engine-side instance the module's own code reads; null
    /// for a document that is not open.
    /// </summary>
    public IDocumentInstance GetDocument(uint documentId)
    {
        return IDocumentManager_GetDocument(documentId) as IDocumentInstance;
    }

    public virtual IDocument GetDocument(ID documentObjectID)
    {
        NGID ngId = documentObjectID as NGID;
        return ngId == null ? null : IDocumentManager_GetDocument(ngId.GetDocID());
    }

    public virtual unsafe uint NewSequenceDocument(uint trackCount, VideoFormat videoFormat, AudioFormat audioFormat, string tempName)
    {
        return AddOpenDocument(NativeDocuments.New("Sequence", tempName), null);
    }

    public virtual unsafe uint NewSequenceDocumentHDSKU(VideoFormat videoFormat, AudioFormat audioFormat, string tempName)
    {
        return AddOpenDocument(NativeDocuments.New("Sequence", tempName), null);
    }

    public virtual unsafe uint NewSourceSequenceDocument(uint trackCount, VideoFormat videoFormat, AudioFormat audioFormat, string tempName, string sequenceName, object info, bool is3DEnable)
    {
        return AddOpenDocument(NativeDocuments.New("SourceSequence", tempName), null);
    }

    public virtual unsafe uint NewDVDProjectDocument(uint trackCount, VideoFormat videoFormat, AudioFormat audioFormat, string tempName)
    {
        return AddOpenDocument(NativeDocuments.New("DVDProject", tempName), null);
    }

    public virtual unsafe uint NewDVDProjectDocumentHDSKU(VideoFormat videoFormat, AudioFormat audioFormat, string tempName)
    {
        return AddOpenDocument(NativeDocuments.New("DVDProject", tempName), null);
    }

    /// <summary>
    /// A disc project made from a sequence of an open document; 0 when that document is not open.
    /// </summary>
    public virtual unsafe uint NewDVDProjectDocument(ID sequenceId, string tempName)
    {
        NGID ngId = sequenceId as NGID;
        if (ngId == null || !QueryDocumentOpen(ngId.GetDocID()))
            return 0;
        return AddOpenDocument(NativeDocuments.New("DVDProject", tempName), null);
    }

    public virtual unsafe uint NewSmartCollectionDocument(uint listCount, string tempName)
    {
        return AddOpenDocument(NativeDocuments.New("SmartCollection", tempName), null);
    }

    /// <summary>
    /// An export collection of an open source document; 0 when that document is not open.
    /// </summary>
    public virtual unsafe uint NewExportCollectionDocument(uint sourceDocumentId, string tempName)
    {
        if (!QueryDocumentOpen(sourceDocumentId))
            return 0;
        return AddOpenDocument(NativeDocuments.NewExportCollection(sourceDocumentId, tempName), null);
    }

    /// <summary>
    /// A document of its own around one object of an open document; 0 when that document is not open.
    /// </summary>
    public virtual unsafe uint NewObjectIDDocument(ID objectID)
    {
        NGID ngId = objectID as NGID;
        if (ngId == null || !QueryDocumentOpen(ngId.GetDocID()))
            return 0;
        return AddOpenDocument(NativeDocuments.NewObjectID(ngId), null);
    }

    public virtual unsafe uint NewFXCollectionDocument(IList<IEffect> Effects)
    {
        return AddOpenDocument(NativeDocuments.New("FXCollection", null), null);
    }

    public virtual unsafe uint NewPlayableFXDocument(Guid engineGuid, Guid effectGuid, Guid uiGuid, int PresetID)
    {
        return AddOpenDocument(NativeDocuments.New("PlayableFX", null), null);
    }

    public virtual unsafe uint NewPlayableFXCollectionDocument(Guid dbFXCollection)
    {
        return AddOpenDocument(NativeDocuments.New("PlayableFXCollection", null), null);
    }

    /// <summary>
    /// The asset database's object of a record, or null when the database or the record is missing.
    /// </summary>
    private static Braveren.TaltaNia.AssetDb.IDbObject GetDbObject(Guid dbRecord)
    {
        Braveren.TaltaNia.AssetDb.IAssetDbQuery query = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetDbQuery>();
        return query == null ? null : query.GetDbObject(dbRecord);
    }

    /// <summary>
    /// The file record of an asset database record, or null when the database or the record is missing.
    /// </summary>
    internal static Braveren.TaltaNia.AssetDb.DbFileRecord GetFileRecord(Guid dbRecord)
    {
        Braveren.TaltaNia.AssetDb.IDbObject dbObject = GetDbObject(dbRecord);
        return dbObject == null ? null : dbObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
    }

    /// <summary>
    /// The file of an asset database record, or null when the database or the record is missing.
    /// </summary>
    internal static string GetRecordFile(Guid dbRecord)
    {
        Braveren.TaltaNia.AssetDb.DbFileRecord record = GetFileRecord(dbRecord);
        return record == null ? null : record.FullPath;
    }

    private unsafe uint Open(string filePath, bool readOnly, bool bRecover)
    {
        if (string.IsNullOrEmpty(filePath))
            return 0;
        return AddOpenDocument(NativeDocuments.Open(filePath, readOnly, bRecover), filePath);
    }

    public virtual uint OpenDocument(string filePath, bool bRecover)
    {
        return Open(filePath, false, bRecover);
    }

    /// <summary>
    /// A record without a file (a song) is opened by the engine from the record itself.
    /// </summary>
    public virtual unsafe uint OpenDocument(Guid dbRecord, bool bRecover)
    {
        Braveren.TaltaNia.AssetDb.IDbObject dbObject = GetDbObject(dbRecord);
        if (dbObject == null)
            return 0;
        Braveren.TaltaNia.AssetDb.DbFileRecord file = dbObject.Record as Braveren.TaltaNia.AssetDb.DbFileRecord;
        return file != null ? Open(file.FullPath, false, bRecover) : AddOpenDocument(NativeDocuments.OpenRecord(dbObject.Record), null);
    }

    /// <summary>
    /// A sub-record's document is kept in its super record's file.
    /// </summary>
    public virtual uint OpenDocument(Guid superDbRecord, int[] subIdPath)
    {
        return Open(GetRecordFile(superDbRecord), false, false);
    }

    public virtual IDocument OpenReadOnlyDocument(string filePath)
    {
        uint documentId = Open(filePath, true, false);
        return documentId == 0 ? null : IDocumentManager_GetDocument(documentId);
    }

    public virtual IDocument OpenReadOnlyDocument(Guid dbRecord)
    {
        return OpenReadOnlyDocument(GetRecordFile(dbRecord));
    }

    public virtual IDocument OpenReadOnlyDocument(Guid superDbRecord, int[] subIdPath)
    {
        return OpenReadOnlyDocument(GetRecordFile(superDbRecord));
    }

    public virtual unsafe uint CreateDucumentBySelectedClips(ID sequenceId, uint documentId)
    {
        vfcore.SessionHandle* document = GetOpenDocument(documentId);
        NGID ngId = sequenceId as NGID;
        if (document == null || ngId == null)
            return 0;
        return AddOpenDocument(NativeDocuments.NewFromSelectedClips(document, ngId), null);
    }

    public virtual unsafe uint CopyDocument(uint documentId)
    {
        vfcore.SessionHandle* document = GetOpenDocument(documentId);
        return document == null ? 0 : AddOpenDocument(NativeDocuments.Copy(document, null), null);
    }

    public virtual unsafe uint CopyAsSequenceDocument(uint documentId)
    {
        vfcore.SessionHandle* document = GetOpenDocument(documentId);
        return document == null ? 0 : AddOpenDocument(NativeDocuments.Copy(document, "Sequence"), null);
    }

    /// <summary>
    /// Whether an open document was opened from or saved to the file (the same full path, case
    /// ignored).
    /// </summary>
    public virtual bool IsDocumentOpen(string file)
    {
        if (string.IsNullOrEmpty(file))
            return false;
        string fullPath = System.IO.Path.GetFullPath(file);
        lock (this)
        {
            foreach (DocumentEntry entry in _openDocs.Values)
            {
                if (entry._filePath != null && string.Equals(System.IO.Path.GetFullPath(entry._filePath), fullPath, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
        }
        return false;
    }

    public virtual unsafe bool SaveVariation(uint documentId, Guid dbRecord, out Guid dbSubRecord, bool objectFromSequence = false)
    {
        dbSubRecord = Guid.Empty;
        vfcore.SessionHandle* document = GetOpenDocument(documentId);
        return document != null && NativeDocuments.SaveVariation(document, dbRecord, false, null, objectFromSequence, out dbSubRecord);
    }

    public virtual unsafe bool SaveNewVariation(uint documentId, Guid dbRecord, out Guid dbSubRecord, string displayName = null, bool objectFromSequence = false)
    {
        dbSubRecord = Guid.Empty;
        vfcore.SessionHandle* document = GetOpenDocument(documentId);
        return document != null && NativeDocuments.SaveVariation(document, dbRecord, true, displayName, objectFromSequence, out dbSubRecord);
    }

    public virtual unsafe bool SaveNewVariationOfEmbeddedObject(uint documentId, ID objectID, out Guid dbSubRecord)
    {
        dbSubRecord = Guid.Empty;
        vfcore.SessionHandle* document = GetOpenDocument(documentId);
        NGID ngId = objectID as NGID;
        return document != null && ngId != null && NativeDocuments.SaveVariationOfEmbeddedObject(document, ngId, out dbSubRecord);
    }

    /// <summary>
    /// Whether the record's media has a replacement, as its status in the asset database says.
    /// </summary>
    public virtual bool HasReplacement(Guid dbRecord)
    {
        Braveren.TaltaNia.AssetDb.IDbObject dbObject = GetDbObject(dbRecord);
        return dbObject != null && dbObject.Record != null
            && (dbObject.Record.StatusFlags & Braveren.TaltaNia.AssetDb.DbRecordStatusFlags.HasReplacement) != 0;
    }

    public virtual bool RemoveReplacement(Guid dbRecord)
    {
        return HasReplacement(dbRecord) && NativeDocuments.RemoveReplacement(dbRecord);
    }

    public virtual bool HasColor(Guid dbRecord)
    {
        return NativeDocuments.HasColor(dbRecord);
    }

    public virtual int GetSubClipCounts(Guid guidRecord)
    {
        return NativeDocuments.GetSubClipCounts(guidRecord);
    }

    public virtual bool QueryDocumentClass(string filePath, out string type)
    {
        return NativeDocuments.QueryDocumentClass(filePath, out type);
    }

    public virtual uint NewCollectionSourceID(IDocument doc)
    {
        return doc == null ? 0 : NativeDocuments.NewCollectionSourceId(doc.DocumentId);
    }

    public virtual bool ConvertRotateDirection(string fileName, out string newFileName)
    {
        return NativeDocuments.ConvertRotateDirection(fileName, out newFileName);
    }

    private struct DocumentKey
    {
        public int threadId;
        public int docId;
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
    {
        if (disposing)
        {
            CloseAllDocuments();
        }
    }

    /// <summary>
    /// The singleton instance. 
    /// Null if the process has never called the Instance method,
    /// or if the Shutdown method has been called.
    /// </summary>
    private static DocumentManager _instance;

    private Dictionary<DocumentKey, List<WeakReference>> _documentInstances;
    private Braveren.TaltaNia.AssetDb.IAssetTypeRegistry _assetTypeRegistry = null;
    private Dictionary<uint, DocumentEntry> _openDocs;
}
