namespace Braveren.RenroTia.Api.Import.DeviceManagement
{
    public enum DeviceType
    {
        /// <summary>
        /// NotExistent is the default.
        /// </summary>
        NotExistent,
        Controllable,
        Pinnacle,
        Webcam,
        HDD,
        Volume,
        Wpd,
        DVDBD,
        FileSystem,
        Cloud,

        /// <summary>
        /// Fake enum type for triggering proper UI of
        /// scan for media feature and not corresponding to any
        /// real device
        /// </summary>
        ScanForMedia,

        /// <summary>
        /// Append new types at the end so existing values keep their numbers.
        /// </summary>
        StopMotion,
        GrabFrame,
        MCLiveCapture
    }
}
