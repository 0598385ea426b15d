/*
 * Hardware acceleration flags; None is 0, and All is 0xFFFFFFF, the low 28 bits set.
 */
namespace Braveren.TaltaNia
{
    using System;

    [Flags]
    public enum RTHardwareAcceleration : int
    {
        None = 0x0,
        Cuda = 0x1,
        Intel = 0x2,
        AMD = 0x3,
        All = 0xFFFFFFF
    }
}
