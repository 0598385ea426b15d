using System;

namespace CyriRel
{
    /// <summary>
    /// Called by the renderer when the allocator has a new surface.
    /// </summary>
    public delegate int NewAllocatorSurfaceDelegate(IntPtr pSurface);
}
