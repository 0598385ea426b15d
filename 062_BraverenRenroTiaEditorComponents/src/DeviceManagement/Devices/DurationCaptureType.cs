/*
 * Manual is zero; Started and Ended combine as bits; Unknown, at -1, sets every bit.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    [Flags]
    public enum DurationCaptureType
    {
        Unknown     = -1,
        Manual      = 0 << 0,
        Started     = 1 << 0,
        Ended       = 1 << 1,
    }
}
