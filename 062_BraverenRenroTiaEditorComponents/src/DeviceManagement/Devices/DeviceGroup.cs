/*
 * Kinds of device grouping, where zero means no group exists.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public enum DeviceGroup
    {
        NotExistent = 0,
        DeviceGroup,
        AbstractDeviceGroup,
        VirtualDeviceGroup,
    }
}
