/*
 * Shows a single live-capture entry in the device list. The constructor builds it once, with a
 * localized name and a constant identifier, and GetDevices returns it as a one-item list. The
 * Win32Hook goes to the VolumeDeviceDetector base, which holds any registration and refresh
 * behaviour. This class overrides only the device type and the list.
 */
using System.Collections.Generic;
using System.Text;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.LocalizationTools;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{
    class MCLiveCaptureDetector : VolumeDeviceDetector
    {
        MCLiveCaptureDevice _device;

        public MCLiveCaptureDetector(Win32Hook hook)
            : base(hook)
        {
            _device = new MCLiveCaptureDevice(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices.MCLiveCapture.Name"), "CC46E9D0-AFF5-46F0-8548-82617DECDCC7");
        }

        public override Api.Import.DeviceManagement.DeviceType DeviceType
        {
            get { return Api.Import.DeviceManagement.DeviceType.MCLiveCapture; }
        }

        public override IEnumerable<MediaDevice> GetDevices()
        {
            return new List<MediaDevice>() { _device };
        }
    }
}
