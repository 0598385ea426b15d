namespace Braveren.TaltaNia
{
    using System;

    [Serializable]
    public enum InterpolationTypes
    {
        /// <summary>
        /// Values are powers of two, though the enum is not marked as flags.
        /// </summary>
        none = 0,
        hold = 1,
        linear = 2,
        bezier = 4,
        spline = 8,
        easeIn = 16,
        easeOut = 32,
        // Keys that only set values, and the point-cloud interpolation of raster masks.
        SetValues = 64,
        kInterpolationPointCloud = 128,

        // Spellings used by several parts.
        None = none,
        Unassigned = none,
        Hold = hold,
        Step = hold,
        STEP = hold,
        Constant = hold,
        Linear = linear,
        LINEAR = linear,
        kLinear = linear,
        Default = linear,
        Bezier = bezier
    }
}
