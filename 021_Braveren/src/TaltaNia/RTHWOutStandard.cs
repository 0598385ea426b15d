/*
 * Hardware output standard: PAL is 0 and NTSC is 1.
 */
namespace Braveren.TaltaNia
{
    public enum RTHWOutStandard : int
    {
        PAL,
        NTSC
    }
}
