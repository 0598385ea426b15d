/*
 * Public service for reading and switching the current media device. It raises events named for
 * the beginning and end of a change, and can raise a request to close the import window.
 */
using System;

using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Import.ImportManagement;
using Braveren.RenroTia.EditorComponents.Import.TaskManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement
{
    public interface ICurrentDeviceChanger : IPublicInterface
    {
        Devices.MediaDevice CurrentDevice { get; set; }

        event EventHandler CurrentDeviceBeginChange;
        event EventHandler CurrentDeviceEndChange;
        event EventHandler ImportWindowCloseCallBack;

        void RaiseCloseImportWindowEvent();
    }
}
