using System;

namespace Braveren.TaltaNia
{
    [Serializable]
    public enum TimeInterpolation
    {
        linear,
        EaseInOutAtKey,
        EaseInOutAtAnchors,
        /// <summary>
        /// EaseIn and later members are powers of two; the first three stay sequential at 0, 1 and
        /// 2.
        /// </summary>
        EaseIn = 4,
        EaseOut = 8,
        AnchorEaseIn = 16,
        AnchorEaseOut = 32,
        AnchorEaseInOut = 64,
        /// <summary>
        /// The kinds of a time remapping's curve: the frame held, a variable speed, a Hermite
        /// curve, and none chosen.
        /// </summary>
        Hold = 128,
        VariableSpeed = 256,
        Hermite = 512,
        None = 1024,
        // A Bezier curve through the keyframes, and fast in and out (the static pan and zoom's
        // choice).
        BEZIER = 2048,
        FAST_IN_AND_OUT = 4096,

        // Spellings used by several parts.
        Linear = linear,
        LINEAR = linear,
        Ease = EaseInOutAtKey,
        Smooth = EaseInOutAtKey,
        TimeInterpolation_Freeze = Hold,
        NONE = None,
        TM_NONE = None,
        kTimeInterpolationOff = None,
        NotSet = None,
        Unassigned = None,
        UNK = None,
        NotApplicable = None
    }
}
