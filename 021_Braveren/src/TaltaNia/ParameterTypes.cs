namespace Braveren.TaltaNia
{
    using System;

    /// <summary>
    /// Value kinds for titler parameters, unlike ParameterType.
    /// </summary>
    public enum ParameterTypes
    {
        Double,
        SolidColorBrush,
        LinearGradientBrush,
        Image,
        Video,
        // A value whose type is not applicable (009 DoubleParameterValue).
        NoneApplicable
    }
}
