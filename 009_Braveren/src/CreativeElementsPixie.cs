using System;

// -------------------------------------
public partial class CreativeElementsPixie : Braveren.Pixie.IPixieFlushHandler, IDisposable
//-------------------------------------
{
    // Private Members
    private Braveren.Pixie.CPixie mPixie;
    private static CreativeElementsPixie mInstance;

    /// <summary>
    /// Opens the licence library; when it does not open there is no native object, and every
    /// creative element is reported locked. The engine is handed the instance to ask.
    /// </summary>
    private CreativeElementsPixie()
    {
        Braveren.Pixie.CPixie pixie = new Braveren.Pixie.CPixie();
        if (pixie.PixieInit())
        {
            mPixie = pixie;
            Braveren.Pixie.CPixie.RegisterFlushHandler(this);
        }
        NativeMethods.SetNativePixieInstance(this);
    }

    /// <summary>
    /// The licence library asks for the engine's cached lock states to be dropped.
    /// </summary>
    public virtual void FlushCache()
    {
        NativeMethods.FlushNativePixieCache();
    }

    /// <summary>
    /// Lazy singleton with no locking; concurrent first calls can create two instances.
    /// </summary>
    public static CreativeElementsPixie Instance()
    {
        if (mInstance == null)
        {
            mInstance = new CreativeElementsPixie();
        }
        return mInstance;
    }

    // -----------------------------------------------------------
    public static unsafe void Shutdown()
    // -----------------------------------------------------------
    {
        // Detaches the native side first so it stops using the instance before it is cleaned up.
        NativeMethods.SetNativePixieInstance(null);
        if (mInstance != null)
        {
            mInstance.FlushCache();
            mInstance.CleanUp();
        }
        mInstance = null;
    }

    // -----------------------------------------------------------
    public bool IsCreativeElementLocked(string effectGUID, string uiGUID)
    // -----------------------------------------------------------
    {
        Braveren.Pixie.CPixie pixie = mPixie;
        if (pixie != null)
        {
            // The native call returns the inverse of "locked", hence the negation.
            return !pixie.GetCreativeElementLocking(effectGUID, uiGUID);
        }
        // With no native object every element is reported locked.
        return true;
    }

    // -----------------------------------------------------------
    private void CleanUp()
    // -----------------------------------------------------------
    {
        // Flushes before the native object is freed so nothing is lost.
        FlushCache();
        if (mPixie != null)
        {
            // Unregisters before freeing so no flush callback reaches a freed object.
            Braveren.Pixie.CPixie.UnregisterFlushHandler(this);
            mPixie.PixieFree();
            mPixie = null;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposing)
        {
            CleanUp();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
