namespace Braveren.TaltaNia
{
    using System;

    [Serializable]
    public enum ParameterPointTimeTypes
    {
        /// <summary>
        /// Controls how a parameter point's time is interpreted: relative or absolute.
        /// </summary>
        PARAMETER_POINT_TIME_RELATIVE = 0, 
        PARAMETER_POINT_TIME_ABSOLUTE = 1, 
        PARAMETER_POINT_TIME_FIXED_ABSOLUTE = 2,
        /// <summary>
        /// For a command that sets the time type: leave the points' time type as it is.
        /// </summary>
        NoChange = 3,
        /// <summary>
        /// The point's time is a frame count, not seconds.
        /// </summary>
        FrameAligned = 4,

        // Spellings used by several parts (see DECISIONS.md of the engine core).
        Time = PARAMETER_POINT_TIME_ABSOLUTE
    }
}
