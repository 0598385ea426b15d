/*
 * Represents a folder on a portable device. It keeps the owning WpdDevice and reports the WPD
 * device type. RootIdentifier matches the ID that WpdDeviceDetector passes when reading device
 * properties.
 */
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using System;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.DeviceItems
{
    public class WpdFolderDeviceItem : FolderDeviceItem
	{
		public const String RootIdentifier = "DEVICE";

        private WpdDevice _wpdDevice;

		public WpdFolderDeviceItem(WpdDevice device, String identifier, String name) 
            : base(identifier,name)
		{
            _wpdDevice = device;
		}

		public override Api.Import.DeviceManagement.DeviceType DeviceType
		{
			get { return Api.Import.DeviceManagement.DeviceType.Wpd; }
		}

    }
}
