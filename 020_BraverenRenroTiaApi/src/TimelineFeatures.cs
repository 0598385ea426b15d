/*
 * Bit flags for optional timeline behaviour. Combine them with |; for example, 0x01 | 0x02 gives
 * 0x03.
 */
namespace Braveren.RenroTia.Api
{
    using System;


    [Flags]
    public enum TimelineFeatures
    {
        None = 0x00,

        HideTrackHeader = 0x01,

        DisableAddTrack = 0x02,

        AllowDropOnRuler = 0x04,

        SpeedShuttle = 0x08,
    }
}
