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
        /// <summary>
        /// A point whose time type is not known; a time that is a ratio of the duration (0.5 is
        /// half of it); a time measured as a length; a time between operators; a point whose time
        /// has not started.
        /// </summary>
        Unknown = 5,
        DURATION_RATIO = 6,
        Length = 7,
        eInterOperatorTime = 8,
        eTime_NotStarting = 9,

        // Spellings used by several parts.
        Time = PARAMETER_POINT_TIME_ABSOLUTE
    }
}
