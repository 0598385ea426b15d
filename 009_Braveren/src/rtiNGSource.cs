using vfcore;
using Braveren.AppFramework;

/// <summary>
/// Wrapper for INGSource
/// </summary>
public unsafe class rtiNGSource : NgSourceWrapper
{
    /// <summary>
    /// Passes pObj to the base wrapper.
    /// </summary>
    public unsafe rtiNGSource(ChannelHandle* pObj) : base(pObj)
    {
    }

    public rtiNGSource()
    {
    }
}
