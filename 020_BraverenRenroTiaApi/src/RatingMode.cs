/*
 * How a rating filter compares: at most, exactly, or at least.
 */
namespace Braveren.RenroTia.Api
{
    public enum RatingMode
    {
        LessOrEqual,

        Equal,

        GreaterOrEqual,
    }
}
