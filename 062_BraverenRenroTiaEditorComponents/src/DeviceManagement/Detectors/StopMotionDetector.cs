/*
 * Creates the stop-motion entry on top of GrabFrameDevicesDetector. The constructor passes the
 * Pinnacle detector to the base, then fills the inherited _device field with a StopMotionDevice.
 * It gives that device itself as the detector, so the device can later call GetPinnacleDevices on
 * it when enumerating.
 */
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{
    public class StopMotionDetector : GrabFrameDevicesDetector
    {
        public override Api.Import.DeviceManagement.DeviceType DeviceType
        {
            get { return Api.Import.DeviceManagement.DeviceType.StopMotion; }
        }

        public StopMotionDetector(PinnacleDeviceDetector pinnacleDetector)
            : base(pinnacleDetector)
        {
            _device = new StopMotionDevice(LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors.GrabFrameDevicesDetector.StopMotion"), "fa34abd0-8a9b-4c76-8874-a7f7549ad372", this);
        }

    }
}
