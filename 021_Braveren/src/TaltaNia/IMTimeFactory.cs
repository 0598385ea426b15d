/*
 * Factory for IMTimeImplementation values: built from an existing implementation, from a double,
 * with no argument, or as the zero, unassigned, PInfinity and MInfinity values its methods name.
 */
namespace Braveren.TaltaNia
{
    /// <summary>
    /// Creates the time representations of one implementation.
    /// </summary>
    public interface IMTimeFactory
    {
        IMTimeImplementation Create(IMTimeImplementation implementation);
        IMTimeImplementation Create(double time);
        IMTimeImplementation Create();
        IMTimeImplementation CreateZero();
        IMTimeImplementation CreateUnassigned();
        IMTimeImplementation CreatePInfinity();
        IMTimeImplementation CreateMInfinity();
    }
}
