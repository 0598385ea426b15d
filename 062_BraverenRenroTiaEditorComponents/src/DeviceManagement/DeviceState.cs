/*
 * Connection state of a device: connected or disconnected.
 */
using CyriRel;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement
{
    public enum DeviceState
    {
	    Connected,
	    Disconnected
    };
}
