namespace Braveren.TaltaNia
{
    /// <summary>
    /// Base of the brush parameter values: a fill whose Type tells which brush it is.
    /// </summary>
    public interface IBrushParameterValue : IFillParameterValue
    {
    }
}
