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
        PARAMETER_POINT_TIME_FIXED_ABSOLUTE = 2    
    }
}
