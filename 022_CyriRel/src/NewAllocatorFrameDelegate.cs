namespace CyriRel
{
    /// <summary>
    /// Called by the renderer when a new frame is in the allocator's surface.
    /// </summary>
    public delegate int NewAllocatorFrameDelegate();
}
