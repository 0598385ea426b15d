/*
 * Exposes only the ParameterTypes category of a value.
 */
namespace Braveren.TaltaNia
{

    public interface  IParameterValue
    {
        ParameterTypes          Type         {get; }
    }
}
