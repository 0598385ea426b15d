/*
 * Reports progress; as out requires, the callee must set Cancel before returning.
 */
namespace Braveren.TaltaNia
{
    public delegate void PlayerProgressCallback(float Progress, out bool Cancel);
}
