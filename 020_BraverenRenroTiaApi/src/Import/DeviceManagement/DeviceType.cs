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
        MCLiveCapture,
        VHS,
        SonyRicoh,
        Panasonic,
        iPod,
        TransferFrom,

        // Names the device detectors and devices use for the values above.
        HottoImport = HDD,
        HardDrive = HDD,
        HardDriveOnly = FileSystem,
        FileSystemRoot = FileSystem,
        File = FileSystem,
        RemovableVolume = Volume,
        DVD_BD = DVDBD,
        DVDBluRayRoot = DVDBD,
        // The disc device reports DVDBD for a DVD and a Blu-ray alike.
        DVD = DVDBD,
        BluRay = DVDBD,
        MobileDevice = Wpd,
        WpdDevice = Wpd,
        ImportFromMedia = ScanForMedia,
        CloudDevice = Cloud,
        GrabFrameDevice = GrabFrame,
        MCLiveCaptureDevice = MCLiveCapture,
        CaptureDevice = Pinnacle,
        GALROZA = Pinnacle,
        WebCamera = Webcam,
        WebCamDevice = Webcam
    }
}
