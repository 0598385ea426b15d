/*
 * Interlace modes; NotInitialized, 0x40000000, sits far above Progressive's zero.
 */
namespace Braveren.TaltaNia
{
    public enum VInterlace
    {
        NotInitialized = 1073741824,
        Progressive = 0,
        OddLinesOnOddFields = 1,
        OddLinesOnEvenFields = 16
    }
}
