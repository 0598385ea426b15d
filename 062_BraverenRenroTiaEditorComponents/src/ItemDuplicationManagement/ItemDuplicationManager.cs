/*
 * Maintains one DeviceDuplicationContainer for each connected device of a supported type and
 * routes imported-item records to the right one. Every device-change event recomputes the set.
 * Containers for devices that have gone are saved and dropped, and containers for newly seen
 * devices are created and loaded from disk. The manager publishes itself as
 * IItemDuplicationChanger when constructed, and Dispose saves every remaining container before
 * unsubscribing.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement;
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.ItemDuplicationManagement
{
    public class ItemDuplicationManager : IDisposable, IItemDuplicationChanger, IPublicInterface
    {
        IDeviceViewer _deviceViewer;
        ICurrentDeviceChanger _currentDeviceChanger;
        List<DeviceDuplicationContainer> _duplicationContainers;
        /// <summary>
        /// Only iPod and TransferFrom devices get containers; UpdateContainers skips every other
        /// type.
        /// </summary>
        DeviceType[] _supportedDeviceTypes;
        #region Constructors
        public ItemDuplicationManager()
        {
            _deviceViewer = PublicInterface.Get<IDeviceViewer>();
            _deviceViewer.DeviceChanged += OnDeviceViewerDeviceChanged;
            _currentDeviceChanger = PublicInterface.Get<ICurrentDeviceChanger>();
            _duplicationContainers = new List<DeviceDuplicationContainer>();
            _supportedDeviceTypes = new DeviceType[] { DeviceType.iPod,DeviceType.TransferFrom};
            // Runs once here so devices already connected at construction have containers before
            // any change event arrives.
            UpdateContainers();

            PublicInterface.Publish<IItemDuplicationChanger>(this);
        }
        #endregion
        #region IPublicInterface implementation

        public string Description
        {
            get { return "Item duplication manager"; }
        }

        #endregion
        #region Event handlers

        private void OnDeviceViewerDeviceChanged(
            object sender, DeviceChangeEventArgs e)
        {
            UpdateContainers();
        }

        #endregion

        #region Methods
        /// <summary>
        /// Compares the supported devices with the existing containers, matching them through
        /// IsMediaDeviceEqual, which uses MediaDevice's == operator. Removed containers are saved
        /// and new ones loaded, so a device's record survives being disconnected and reconnected.
        /// </summary>
        private void UpdateContainers()
        {
            List<MediaDevice> mediaDevices = new List<MediaDevice>();
            foreach (DeviceType type in _supportedDeviceTypes)
            {
                foreach (MediaDevice device in _deviceViewer.Devices)
                {
                    if (device.Type == type)
                    {
                        mediaDevices.Add(device);
                    }
                }
            }

        
            //create new dublication container for each new device
            List<DeviceDuplicationContainer> containersToAdd = new List<DeviceDuplicationContainer>();
            foreach (MediaDevice newDevice in mediaDevices)
            {
                // A device that already has a container keeps it, unsaved in-memory changes
                // included, rather than being reloaded from disk.
                if (GetDuplicationContainer(newDevice) == null)
                {
                    containersToAdd.Add(new DeviceDuplicationContainer(newDevice));
                }
            }

            //Find diconnected devices
            List<DeviceDuplicationContainer> devicesToRemove = new List<DeviceDuplicationContainer>();


            foreach (DeviceDuplicationContainer container in _duplicationContainers)
            {
                Boolean found = false;
                foreach (MediaDevice device in mediaDevices)
                {
                    if (container.IsMediaDeviceEqual(device))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    devicesToRemove.Add(container);
                }
            }

            //remove disconected
            foreach (DeviceDuplicationContainer container in devicesToRemove)
            {
                _duplicationContainers.Remove(container);
                // Writes the record before the container is dropped; otherwise items added since
                // its Load would be lost.
                container.Save();
            }
            //add new connected
            foreach (DeviceDuplicationContainer container in containersToAdd)
            {
                _duplicationContainers.Add(container);
                container.Load();
            }
        }

        /// <summary>
        /// Linear search that returns the first container whose device compares equal, or null when
        /// the device has none.
        /// </summary>
        public DeviceDuplicationContainer GetDuplicationContainer(MediaDevice device)
        {
            DeviceDuplicationContainer container = null;
            foreach (DeviceDuplicationContainer ddc in _duplicationContainers)
            {
                if (ddc.IsMediaDeviceEqual(device))
                {
                    container = ddc;
                    break;
                }
            }
            return container;
        }

        private void Save()
        {
            foreach(DeviceDuplicationContainer container in _duplicationContainers)
            {
                container.Save();
            }
        }
        private void Load()
        {
            foreach (DeviceDuplicationContainer container in _duplicationContainers)
            {
                container.Load();
            }
        }
        #endregion

        #region IItemDuplicationChanger implementation

        public void AddImportedItem(MediaDevice device, string parentIdentifier, string itemIdentifier, string filePath)
        {
            DeviceDuplicationContainer container = this.GetDuplicationContainer(device);
            // Items for a device without a container, such as one of an unsupported type, are
            // silently discarded.
            if (container != null)
            {
                container.AddImportedItemIdentifier(parentIdentifier, itemIdentifier, filePath);
            }
        }

        #endregion

        #region IDisposable implementation

        public void Dispose()
        {
            // Saves before unsubscribing so the final state of every tracked device is written
            // out.
            Save();
            _deviceViewer.DeviceChanged -= OnDeviceViewerDeviceChanged;

        }

        #endregion
    }
}
