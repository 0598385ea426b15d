/*
 * Identifies an object by a document id plus a native object path buffer that Init allocates in
 * every constructor and nlk releases on dispose or finalization. Equality, hashing, serialization
 * and parent lookup read the path as a uint array from Module1.GetObjPath, so ids with the same
 * document id and the same elements are equal even when their buffers differ. One shared instance,
 * registered with the base ID class, is the invalid id, and validity is tested by reference to it.
 */
using System;
using Braveren.TaltaNia;
using System.Runtime.Serialization;

[Serializable()]
public partial class NGID : Braveren.TaltaNia.ID, ISerializable, Braveren.TaltaNia.IGetDocumentID, IDisposable
{
    private unsafe CObjPath* _pObjPath;
    private UInt32 _docId;

    private NGID()
    {
        Init();
    }

    public NGID(uint docId)
    {
        Init();
        _docId = docId;
    }

    public unsafe NGID(UInt32 docId, uint* plzObjPath)
    {
        Init();
        _docId = docId;
        // Dereferences plzObjPath, so it must point to readable memory; when its first element is
        // zero, Module1.mrp is not called and the id keeps the path Init created.
        if(*plzObjPath != 0)
        {
            Module1.mrp(_pObjPath, plzObjPath);
        }
        GC.KeepAlive(this);
    }

    public unsafe NGID(UInt32 docId, CObjPath* ObjPath)
    {
        Init();
        // CopyObjPath takes the source first, so the given path is the source and the buffer Init
        // just allocated is the destination.
        CopyObjPath(ObjPath, _pObjPath);           
        _docId = docId;
    }

    public static NGID InvalidId
    {
        get
        {
            // Prefers the invalid id held by the base class when it is an NGID, and otherwise
            // falls back to the one this class registered.
            NGID id = Braveren.TaltaNia.ID.InvalidId as NGID;
            if (id == null)
            {
                id = _invalidID;
            }
            return id; 
        }
    }

    public static NGID op_Implicit(Braveren.TaltaNia.ID other)
    {
        // Any NGID or subclass is returned as is; another ID implementation is accepted only when
        // it reports itself invalid, and is then mapped to this class's invalid instance.
        if (typeof(NGID).IsAssignableFrom(other.GetType()))
        {
            return (NGID)other;
        }
        else if (other.IsInvalid())
        {
            return _invalidID;
        }
        else
        {
            throw new InvalidOperationException("Wrong ID implementation!");
        }
    }

    public unsafe NGID CreateChildId(CObjPath* childPath)
    {
        NGID ret = new NGID();
        ret._docId = _docId;
        // The child's buffer comes from its own Init and receives this id's path before
        // Module1.mrp is applied to it, so this id's _pObjPath is never passed to mrp.
        CopyObjPath(_pObjPath, ret._pObjPath);

        Module1.mrp(ret._pObjPath, childPath);
        GC.KeepAlive(this);
        return ret;
    }

    public unsafe NGID CreateChildId(CObjID* childUID)
    {
        NGID ret = new NGID();
        ret._docId = _docId;
        CopyObjPath(_pObjPath, ret._pObjPath);

        Module1.mrp(ret._pObjPath, childUID);
        GC.KeepAlive(this);
        return ret;
    }

    public unsafe bool IsRoot()
    {
        bool ret = Module1.mrn(_pObjPath) == 0;
        GC.KeepAlive(this);
        return ret;
    }
    // ID interface (continued)

    public UInt32 DocId
    {
        get { return _docId; }
    }

    public override bool IsInvalid()
    {
        // Identity, not content: a separately built NGID with the same document id and path still
        // counts as valid.
        return ReferenceEquals(this, _invalidID);
    }

    public override unsafe bool Equals(Object obj)
    {
        NGID id = obj as NGID;
        if (ReferenceEquals(id, null))
        {
            return false;
        }

        if (ReferenceEquals(id, this))
        {
            return true;
        }

        return _docId == id._docId && ObjPathEquals(_pObjPath, id._pObjPath);
    }
    // IGetDocumentID implementation
    public virtual UInt32 GetDocID()
    {
        return _docId;
    }

    public virtual void ReplaceDocID(UInt32 docId)
    {
        _docId = docId;
    }
    // NGID()  Helper methods for constructors
    private unsafe void Init()
    {
        _pObjPath = Module1.kdc();
        GC.KeepAlive(this);
    }

    private unsafe void CopyObjPath(CObjPath* src, CObjPath* dst)
    {
        // Module1.mwu receives the destination before the source, the reverse of this method's
        // parameter order.
        Module1.mwu(dst, src);
        GC.KeepAlive(this);
    }

    // IDisposable for NGID class

    ~NGID()
    {
        Dispose(false);
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        if(disposing)
        {
            DestroyId();
        }
        else
        {
            // Both branches end in nlk, which nulls the pointer after releasing it, so any later
            // call finds null and does nothing.
            nlk();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void DestroyId()
    {
        nlk();
    }

    private static NGID _invalidID = (NGID)(Braveren.TaltaNia.ID.SetInvalidId(new NGID()));

    // Serialization keeps the document id and the object path as a list of path elements.
    protected unsafe NGID(SerializationInfo info, StreamingContext context)
    {
        Init();
        _docId = info.GetUInt32("DocId");
        uint[] path = (uint[])info.GetValue("Path", typeof(uint[]));
        fixed (uint* p = path)
        {
            Module1.AppendObjPath(_pObjPath, p, path.Length);
        }
    }

    public virtual unsafe void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("DocId", _docId);
        info.AddValue("Path", Module1.GetObjPath(_pObjPath));
    }

    public override unsafe int GetHashCode()
    {
        // Uses the same data that Equals compares, so equal ids hash alike: doc 7 with path [2,3]
        // gives 7, then 7*31+2=219, then 219*31+3=6792, with overflow wrapping in the default
        // unchecked context.
        int hash = (int)_docId;
        foreach (uint element in Module1.GetObjPath(_pObjPath))
        {
            hash = hash * 31 + (int)element;
        }
        return hash;
    }

    // The parent of the root is the invalid id.
    public override unsafe Braveren.TaltaNia.ID GetParentID()
    {
        uint[] path = Module1.GetObjPath(_pObjPath);
        if (path.Length == 0)
        {
            return InvalidId;
        }
        NGID parent = new NGID(_docId);
        fixed (uint* p = path)
        {
            // Copies every element but the last: doc 5 with path [4,9] yields a new doc 5 id with
            // path [4].
            Module1.AppendObjPath(parent._pObjPath, p, path.Length - 1);
        }
        return parent;
    }

    internal unsafe CObjPath* ObjPath
    {
        get { return _pObjPath; }
    }

    private static unsafe bool ObjPathEquals(CObjPath* path1, CObjPath* path2)
    {
        return System.Linq.Enumerable.SequenceEqual(Module1.GetObjPath(path1), Module1.GetObjPath(path2));
    }

    private unsafe void nlk()
    {
        if (_pObjPath != null)
        {
            CObjPath.ReleaseNative(_pObjPath);
            _pObjPath = null;
        }
    }
}
