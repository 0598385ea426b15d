/*
 * Adds no behaviour to MediaDevice: an abstract layer whose constructor passes the name and
 * identifier straight through.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public abstract class VirtualDevice : MediaDevice
    {
        public VirtualDevice(String name, String identifier)
            : base(name, identifier)
        {
        }
    }
}
