/*
 * Parameter value that carries a settable fill spread type.
 */
namespace Braveren.TaltaNia
{
    public interface IFillParameterValue : IParameterValue
    {
        FillSpreadTypes FillSpreadType { get; set; }
    }
}
