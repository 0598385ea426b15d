using vfcore;
using Braveren.AppFramework;

/// <summary>
/// Wrapper for INGObject
/// </summary>
public unsafe class rtiNGObject : NgObjectWrapper
{
    /// <summary>
    /// Passes pObj to the base wrapper.
    /// </summary>
    public unsafe rtiNGObject(ChannelHandle* pObj) : base(pObj)
    {
    }

    public rtiNGObject()
    {
    }
}
