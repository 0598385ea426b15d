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
