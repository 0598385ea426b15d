using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.TaltaNia;

/// <summary>
/// Presents a native key frame list as a managed list. Count and items by index are read from the
/// native list on each call, and time lookups go to its FindIndex.
/// </summary>
internal class CIKeyFrameList : CListBase<IKeyFrame>, IKeyFrameList, IDisposable
{
    private readonly NativeKeyFrameList _KeyFrameList;

    /// <summary>
    /// Always -1, so a search by item never finds a match, even for an item this list returned.
    /// </summary>
    protected override int Find(IKeyFrame item)
    {
        return -1;
    }

    protected override int GetCount()
    {
        return _KeyFrameList.GetCount();
    }

    protected override IKeyFrame GetItem(int index)
    {
        return _KeyFrameList.GetItem(index);
    }

    public virtual uint FindIndex(MTime time)
    {
        return _KeyFrameList.FindIndex(time);
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (!disposing)
        {
            return;
        }

        _KeyFrameList.Dispose();
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }
}
