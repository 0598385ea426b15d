using vfcore;
using Braveren.AppFramework;

/// <summary>
/// Wrapper for IGetRouting
/// </summary>
public unsafe class rtiGetRouting : GetRoutingWrapper
{
    /// <summary>
    /// Passes pObj to the base wrapper.
    /// </summary>
    public unsafe rtiGetRouting(ChannelHandle* pObj) : base(pObj)
    {
    }

    public rtiGetRouting()
    {
    }
}
