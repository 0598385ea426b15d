/*
 * Tracks removable and fixed logical drives as volume devices by listening for device-change
 * window messages. On a device-interface arrival or removal notice, a background thread waits a
 * second and then rescans the drive list under the list lock. It adds new drives only on arrival
 * and drops drives that have vanished. Each addition or removal raises DeviceChanged separately,
 * on whichever thread did the scan.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Braveren.AppFramework.InterOp;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{
    public class VolumeDeviceDetector : DeviceDetector
    {
        protected Win32Hook _hook;
        private  readonly List<VolumeDevice> _devices = new List<VolumeDevice>();
        /// <summary>
        /// Notices for this interface class are ignored by OnDeviceChanging; notices for any other
        /// device-interface class trigger a rescan.
        /// </summary>
        private static readonly Guid HOT_PLUG_INTERFACE = new Guid("65E8773D-8F56-11D0-A3B9-00A0C9223196");

        public VolumeDeviceDetector(Win32Hook hook)
        {
            _hook = hook;
        }

        public override DeviceType DeviceType { get { return DeviceType.Volume; } }

        public override IEnumerable<MediaDevice> GetDevices()
        {
            // Returns a copy taken under the lock, so callers can enumerate it while a background
            // scan changes the list.
            var items = new List<MediaDevice>();
            lock (_devices)
                foreach (var device in _devices)
                    items.Add(device);

            return items;
        }

        public override void Register()
        {
            // Removing the handler first keeps repeated Register calls from attaching it twice;
            // the scan then adds every drive currently present.
            UnRegister();
            _hook.AddHandler(Win32Import.WM_DEVICECHANGE, OnDeviceChanging);
            UpdateDevices(true);
        }

        public override void UnRegister()
        {
            _hook.RemoveHandler(Win32Import.WM_DEVICECHANGE, OnDeviceChanging);
        }

        public override void Refresh()
        {
            UpdateDevices (true);
        }

        protected virtual bool UpdateDevices(bool deviceArrival)
        {
            // itemIndex starts with every known device; each drive still present is struck off, so
            // whatever remains has disappeared and is removed below.
            var itemIndex = new List<VolumeDevice>();
            itemIndex.AddRange(_devices);
            var deviceChanged = false;
            var localDriveList = Environment.GetLogicalDrives();
            if (localDriveList == null)
                return false;

            foreach (string drive in localDriveList)
            {
                var volumeLabel = new StringBuilder(256);
                var fileSystem = new StringBuilder(256);

                var result = (DriveType)Win32Import.GetDriveType(drive);

                if (result == DriveType.Removable || result == DriveType.Fixed)
                {
                    // Identity comes from the drive string, so whether a drive is already known
                    // depends on how VolumeDevice equality treats these values.
                    uint hashCode = (uint)drive.GetHashCode();
                    var newItem = new VolumeDevice(drive, hashCode, result, drive);
                    if (_devices.Contains(newItem))
                    {
                        itemIndex.Remove(newItem);
                        continue;
                    }

                    // During a removal scan, newly appearing drives are not added; only vanished
                    // drives are dropped.
                    if (deviceArrival)
                        deviceChanged |= AddDevice (newItem);
                }
            }

            foreach (var device in itemIndex)
                deviceChanged |= RemoveDevice(device);

            return deviceChanged;
        }

        protected virtual bool OnDeviceChanging(int msg, IntPtr wParam, IntPtr lParam)
        {
            var action = (DbtHookAction)(int)wParam;

            if (action == DbtHookAction.DeviceArrival || action == DbtHookAction.DeviceRemove)
            {
                // Offset 4 is dbch_devicetype in the DEV_BROADCAST_HDR that begins every device
                // broadcast, so the full interface structure is read only when the type matches.
                var busType = Marshal.ReadInt32(lParam, 4);
                if (busType == Win32Import.DBT_DEVTYP_DEVICEINTERFACE)
                {
                    var volume = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                    if (volume.dbcc_classguid != HOT_PLUG_INTERFACE)
                    {
                        StartDeviceChangedThread(action == DbtHookAction.DeviceArrival);
                    }
                }
            }
            // Returns false for every message, whether it triggered a rescan or not.
            return false;
        }

        protected void StartDeviceChangedThread(object deviceArrival)
        {
            var thread = new Thread(InnerThread) {IsBackground = true, Priority = ThreadPriority.BelowNormal, Name = "Volume device detection thread."};
            thread.Start(deviceArrival);
        }

        private bool AddDevice(VolumeDevice device)
        {
            var expectRaiseEvent = false;
            // Monitor locks are reentrant, so this works when UpdateDevices already runs inside
            // InnerThread's lock; the event is then raised while that outer lock is still held.
            lock (_devices)
                if (!_devices.Contains(device))
                {
                    _devices.Add(device);
                    expectRaiseEvent = true;
                }

            if (expectRaiseEvent)
                RaiseDeviceChanged(this, EventArgs.Empty);

            return expectRaiseEvent;
        }

        private bool RemoveDevice(VolumeDevice device)
        {
            var expectRaiseEvent = false;
            lock (_devices)
                if (_devices.Contains(device))
                {
                    _devices.Remove(device);
                    expectRaiseEvent = true;
                }
    
            if (expectRaiseEvent)
                RaiseDeviceChanged(this, EventArgs.Empty);

            return expectRaiseEvent;
        }

        private void InnerThread(object deviceArrival)
        {
            // Hack, device not ready than can't detect it.
            Thread.Sleep(1000);

            // Serializes whole rescans, so threads started by overlapping notifications run their
            // scans one after another.
            lock (_devices)
                UpdateDevices((bool)deviceArrival);
        }
    }
}
