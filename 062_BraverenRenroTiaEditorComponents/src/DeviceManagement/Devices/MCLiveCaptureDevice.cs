/*
 * Virtual-group import device for live capture that offers copy and delete as its item actions and
 * reports OnlyItemsWorkable as false.
 */
using System;
using System.Windows.Threading;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Wpd;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class MCLiveCaptureDevice : ImportDevice
    {
        public MCLiveCaptureDevice(string name, string identifier) : base(name, identifier)
        { }

        public string GetDefaultSelectedFolder()
        {
            return String.Empty;
        }

        string FindDirectory(string directory, string searchDirectory, bool checkSubfolder)
        {
            return String.Empty;
        }

        public override ItemActions[] ItemActions
        {
            // A new array is built on each read, so callers may change the returned array without
            // affecting the device.
            get { return new ItemActions[] { Api.Import.DeviceManagement.ItemActions.COPY, Api.Import.DeviceManagement.ItemActions.Delete }; }
        }

        public override bool OnlyItemsWorkable
        {
            get { return false; }
        }

        public override DeviceType Type
        {
            get { return DeviceType.MCLiveCaptureDevice; }
        }

        public override DeviceGroup Group
        {
            // Placed with the virtual devices rather than in the plain device group.
            get { return DeviceGroup.VirtualDeviceGroup; }
        }
    }
}
