/*
 * Abstract base for capture devices: it passes name and identifier to the media device base and
 * requires each subclass to report its capture device type through CaptureType.
 */
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public abstract class CaptureDevice : MediaDevice
    {
        // ---------------------------
        #region CTOR
        // ---------------------------

        public CaptureDevice(string name, string identifier)
            : base(name, identifier)
        { }

        #endregion



        // --------------------------
        #region CaptureType
        // --------------------------

        public abstract CaptureDeviceType CaptureType
        {
            get;
        }

        #endregion
    }
}
