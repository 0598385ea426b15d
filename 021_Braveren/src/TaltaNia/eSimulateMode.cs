/*
 * Simulate modes: SM_NoCompile zero, SM_Compile one, SM_ReSeekOnly two.
 */
namespace Braveren.TaltaNia
{
    public enum eSimulateMode
    {
        SM_NoCompile,
        SM_Compile,
        SM_ReSeekOnly
    }
}
