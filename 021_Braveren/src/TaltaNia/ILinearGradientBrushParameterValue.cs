namespace Braveren.TaltaNia
{
    /// <summary>
    /// Linear gradient brush with an angle.
    /// </summary>
    public interface ILinearGradientBrushParameterValue : IGradientBrushParameterValue
    {
        /// <summary>
        /// Gets or set the angle of the brush.
        /// </summary>
        double Angle { get; set; }
    }
}
