/*
 * Public service listing known media devices. It raises DeviceChanged and lets callers ask for the
 * list to be refreshed.
 */
using System.Collections.Generic;
using System.Windows;

using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Import.ImportManagement;
using Braveren.RenroTia.EditorComponents.Import.TaskManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement
{
    public interface IDeviceViewer : IPublicInterface
    {
        IEnumerable<Devices.MediaDevice> Devices { get; }

        event DeviceManager.ImportDeviceChangedEventHandler DeviceChanged;

        void Refresh();
    }
}
