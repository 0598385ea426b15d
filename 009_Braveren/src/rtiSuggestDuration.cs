/*
 * Concrete SuggestDurationWrapper; its constructors add nothing beyond calling the base
 * constructors.
 */
using vfcore;
using Braveren.AppFramework;

/// <summary>
/// Wrapper for ISuggestDuration
/// </summary>
public unsafe class rtiSuggestDuration : SuggestDurationWrapper
{
    public unsafe rtiSuggestDuration(ChannelHandle* pObj) : base(pObj)
    {
    }

    public rtiSuggestDuration()
    {
    }
}
