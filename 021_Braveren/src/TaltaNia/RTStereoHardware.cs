/*
 * Stereo hardware status bits; StereoAvailable is 0, meaning no bit is set, and 0x11 combines two
 * problems.
 */
namespace Braveren.TaltaNia
{
    using System;

    [Flags]
    public enum RTStereoHardware : int
    {
        StereoAvailable = 0x0,
        StereoNotAvailable = 0x10,
        StereoDisabled = 0x1,
        StereoHandshakeFailed = 0x2
    }
}
