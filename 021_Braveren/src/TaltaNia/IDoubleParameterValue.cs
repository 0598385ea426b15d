/*
 * Named double parameter with settable min, max, step and current value.
 */
namespace Braveren.TaltaNia
{
    public interface IDoubleParameterValue : IParameterValue
    {
        string Name { get; set; }
        double Min { get; set; }
        double Max { get; set; }
        double Step { get; set; }
        double Value { get; set; }
    }
}
