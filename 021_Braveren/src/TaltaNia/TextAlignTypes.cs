/*
 * Text alignment from Left (0) to Justify (3), plus Unknown (4), as ITitler's align queries
 * return.
 */
namespace Braveren.TaltaNia
{
    public enum TextAlignTypes
    {
        Left = 0,
        Center,
        Right,
        Justify,
        Unknown
    }
}
