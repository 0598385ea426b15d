/*
 * Callback that receives a Direct3D surface as a raw IntPtr.
 */
using System;

namespace Braveren.TaltaNia
{
    public delegate void WPFSurfaceHandler(IntPtr Direct3DSurface);
}
