/*
 * Concrete SequenceWrapper whose constructors defer to the base. It declares caches keyed by bool
 * and by MagneticPointType, and its Transition_Query returns null for every argument.
 */
using System.Collections.Generic;
using vfcore;
using Braveren.AppFramework;

using Braveren.TaltaNia;

/// <summary>
/// Wrapper for INGSequence
/// </summary>
public unsafe class rtiNGSequence : SequenceWrapper
{
    private Dictionary<bool, IList<IStoryItem>> _cache_Storyline;

    /// <summary>
    /// Created at construction, unlike _cache_Storyline, which starts as null.
    /// </summary>
    private readonly Dictionary<MagneticPointType, IKeyFrameList> _cache_GetMagneticPoints = new Dictionary<MagneticPointType, IKeyFrameList>();

    public unsafe rtiNGSequence(ChannelHandle* pObj) : base(pObj)
    {
    }

    public rtiNGSequence()
    {
    }

    public ITransitionToken Transition_Query(ITransitionToken IToken, uint uTrackIndex, MTime MTRecIn, MTime MTDuration, SequenceEditMode mode, bool bStaticBehaviour, uint ufrSnap)
    {
        return null;
    }
}
