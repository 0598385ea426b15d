using System;
using Braveren.TaltaNia;

public class CUsedMediaContainer : IMediaContainer, IDisposable
{
    private readonly UsedMediaListHandle _usedMediaList;

    public virtual unsafe bool HasMedia
    {
        get
        {
            // Reads through the native handle, so it must not be called after Dispose.
            bool flag = _usedMediaList.Obj()->HasMedia() != 0U;
            GC.KeepAlive((object)this);

            return flag;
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
