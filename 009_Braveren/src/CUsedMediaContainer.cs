using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

public class CUsedMediaContainer : IMediaContainer, IDisposable
{
    private readonly UsedMediaListHandle _usedMediaList;

    /// <summary>
    /// Takes over the handle of the engine's used-media list; Dispose releases it.
    /// </summary>
    public CUsedMediaContainer(UsedMediaListHandle usedMediaList)
    {
        _usedMediaList = usedMediaList;
    }

    public virtual unsafe IList<Guid> GetMediaList()
    {
        List<Guid> media = new List<Guid>();
        uint count = _usedMediaList.Obj()->GetMediaCount();
        for (uint i = 0; i < count; i++)
        {
            media.Add(_usedMediaList.Obj()->GetMedia(i));
        }
        GC.KeepAlive(this);
        return media;
    }

    /// <summary>
    /// Whether the document uses the media anywhere.
    /// </summary>
    public virtual bool Contains(Guid guid)
    {
        return Contains(guid, MTime.MInfinity, MTime.PInfinity);
    }

    /// <summary>
    /// Whether the document uses the part of the media between clipIn and clipOut.
    /// </summary>
    public virtual unsafe bool Contains(Guid guid, MTime clipIn, MTime clipOut)
    {
        bool found = _usedMediaList.Obj()->ContainsMedia(guid, clipIn.Seconds, clipOut.Seconds) != 0U;
        GC.KeepAlive(this);
        return found;
    }

    public virtual unsafe bool HasMedia
    {
        get
        {
            // Reads through the native handle, so it must not be called after Dispose.
            bool hasMedia = _usedMediaList.Obj()->HasMedia() != 0U;
            GC.KeepAlive(this);

            return hasMedia;
        }
    }

    public void Touch() { }

    /// <summary>
    /// Releases the handle only on an explicit Dispose; the class has no finalizer path.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            _usedMediaList.Dispose();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
