using vfcore;
using Braveren.AppFramework;

/// <summary>
/// Wrapper for IRawClip
/// </summary>
public unsafe class rtiRawClip : RawClipWrapper
{
    /// <summary>
    /// Passes pObj to the base wrapper.
    /// </summary>
    public unsafe rtiRawClip(ChannelHandle* pObj) : base(pObj)
    {
    }

    public rtiRawClip()
    {
    }
}
