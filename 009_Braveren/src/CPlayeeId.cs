using System;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary> CPlayeeId </summary>
[Serializable]
public abstract class CPlayeeId
{
    /// <summary> Equals </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    abstract public override bool Equals(Object other);
}

/// <summary> CDBGuidPlayeeId </summary>
[Serializable]
internal class CDBGuidPlayeeId : CPlayeeId
{
    /// <summary> _guid </summary>
    private Guid _guid;
    /// <summary> GetHashCode </summary>
    public override int GetHashCode()
    {
        // Hashes the same GUID that Equals compares, so equal ids hash alike.
        return _guid.GetHashCode();
    }

    /// <summary> Equals </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(Object other)
    {
        if (other == null)
            return false;
        if ((object)other == (object)(this))
            return true;

        // Types must match exactly, so an instance of a derived type never equals this one.
        if (other.GetType() != GetType())
            return false;

        return (((CDBGuidPlayeeId)other)._guid == _guid);
    }

    /// <summary> GUID </summary>
    public Guid GUID
    {
        get { return _guid; }
        set { _guid = value; }
    }

}

/// <summary>
/// Identity by file name, compared as native path strings.
/// </summary>
[Serializable]
internal class CFileNamePlayeeId : CPlayeeId
{
    /// <summary> _fileName </summary>
    private String _fileName;
    /// <summary> GetHashCode </summary>
    public override int GetHashCode()
    {
        // Equality follows the native path comparison, so all ids share one hash and Equals decides.
        return 0;
    }

    /// <summary> Equals </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override unsafe bool Equals(Object other)
    {
        // only check name
        if (other == null)
            return false;
        if ((object)other == (object)(this))
            return true;
        // check for class CFileNamePlayeeId
        if (other.GetType() != GetType())
            return false;

        using (NativeFilePathString ownName = new NativeFilePathString(_fileName))
        using (NativeFilePathString otherName = new NativeFilePathString(((CFileNamePlayeeId)other)._fileName))
        {
            // Equal only when the native comparison returns 0.
            return Module1.mxs(otherName, ownName) == 0;
        }
    }

    /// <summary> FileName </summary>
    public String FileName
    {
        get { return _fileName; }
        set { _fileName = value; }
    }
}

/// <summary>
/// Identity by instance: each object equals only itself, consistent with the default reference
/// hash.
/// </summary>
[Serializable]
internal class CUniquePlayeeId : CPlayeeId
{
    /// <summary> Equals </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(Object other)
    {
        // only one instance is equal to this instance!
        return (object)other == (object)this;
    }
}
