/*
 * Distinguishes a plain marker (0) from a chapter marker (1).
 */
namespace Braveren.RenroTia.Api
{
    public enum MarkerTypes
    {
        Normal = 0,
        Chapter = 1
    }
}
