/*
 * Shows a single cloud entry in the device list. The constructor builds one CloudDevice with a
 * localized name and the identifier "Cloud". GetDevices returns that same instance in a new
 * one-item list on each call. Register, UnRegister and Refresh are empty, so the list never
 * changes while the detector exists.
 */
using System.Collections.Generic;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.LocalizationTools;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{
    class CloudDetector : DeviceDetector
    {
        private CloudDevice _device;

        public CloudDetector()
        {
            _device = new CloudDevice(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors.CloudDetector.Cloud"), "Cloud");
        }

        public override Api.Import.DeviceManagement.DeviceType DeviceType
        {
            get { return Api.Import.DeviceManagement.DeviceType.Cloud; }
        }

        public override IEnumerable<MediaDevice> GetDevices()
        {
            return new List<MediaDevice>() { _device };
        }

        public override void Register()
        {
        }

        public override void UnRegister()
        {
        }

        public override void Refresh()
        {
        }
    }
}
