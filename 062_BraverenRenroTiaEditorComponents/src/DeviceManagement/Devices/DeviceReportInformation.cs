/*
 * Plain holder for a device's name, import mode and import-as mode strings.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class DeviceReportInformation
    {
        public string _Name = String.Empty;
        public string _ImportMode = String.Empty;
        public string _ImportAsMode = String.Empty;
    }
}
