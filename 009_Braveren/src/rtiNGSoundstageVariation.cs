/*
 * Concrete SoundstageVariationWrapper; each constructor just passes through to the matching base
 * constructor.
 */
using vfcore;
using Braveren.AppFramework;

/// <summary>
/// Wrapper for INGSoundstageVariation
/// </summary>
public unsafe class rtiNGSoundstageVariation : SoundstageVariationWrapper
{
    public unsafe rtiNGSoundstageVariation(ChannelHandle* pObj) : base(pObj)
    {
    }

    public rtiNGSoundstageVariation()
    {
    }
}
