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
        spline = 8
    }
}
