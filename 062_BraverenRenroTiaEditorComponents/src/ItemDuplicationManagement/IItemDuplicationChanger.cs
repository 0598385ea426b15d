/*
 * Public service recording an imported item for a device, with its parent and item identifiers and
 * file path, and returning that device's duplication container.
 */
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Import.ItemDuplicationManagement
{
    public interface IItemDuplicationChanger : IPublicInterface
    {
        void AddImportedItem(DeviceManagement.Devices.MediaDevice device, string parentIdentifier, 
            string itemIdentifier, string filePath);

        DeviceDuplicationContainer GetDuplicationContainer(DeviceManagement.Devices.MediaDevice device);
    }
}
