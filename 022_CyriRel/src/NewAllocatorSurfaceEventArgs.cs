using System;
using System.Security;

namespace CyriRel
{
  #region Event arguments, delegate types
  /// <summary>
  /// Represents the 
  /// <see cref="CyriRel.CaptureControl.NewAllocatorSurface">
  /// CaptureControl.NewAllocatorSurface</see>
  /// event args.
  /// </summary>
  public class NewAllocatorSurfaceEventArgs : IDisposable
  {
    #region Private fields
    /// <summary>
    /// The surface pointer is stored as given; this class never frees it, so the event source keeps
    /// ownership.
    /// </summary>
    private IntPtr _ptr;
    #endregion Private fields
    /// <summary>
    /// Initializes a new instance of the <see cref="NewAllocatorSurfaceEventArgs"/> class.
    /// </summary>
    /// <param name="pSurface">The p surface.</param>
    public NewAllocatorSurfaceEventArgs(IntPtr pSurface)
    {
      _ptr = pSurface;
    }
    #region IDisposable Members

    /// <summary>
    /// Only a borrowed pointer is held, so Dispose has nothing to release.
    /// </summary>
    void DisposeUnmanaged()
    {
      // Nothing yet to dispose.
    }

    /// <summary>
    /// Releases the resources used by this instance.
    /// </summary>
    /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        DisposeUnmanaged();
      }
    }

    /// <summary>
    /// Releases the resources used by this instance.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
    #endregion IDisposable Members

    /// <summary>
    /// Gets the surface pointer.
    /// </summary>
    public IntPtr SurfacePtr
    {
      get
      {
        return _ptr;
      }
    }
  }
  #endregion Event arguments, delegate types
}
