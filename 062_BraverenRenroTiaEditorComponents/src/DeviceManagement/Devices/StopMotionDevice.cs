/*
 * Lists the Pinnacle devices that can act as stop-motion sources. EnumerateDevices syncs the
 * inherited _items collection with the detector's current Pinnacle devices: it keeps those already
 * listed, adds suitable new ones and drops those no longer reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class StopMotionDevice : GrabFrameDevice
    {
        public StopMotionDevice(String name, String identifier, DeviceDetector deviceDetector)
            : base(name, identifier, deviceDetector)
        {
        }

        override public Boolean OnlyItemsWorkable
        {
            get { return false; }
        }

        public override Api.Import.DeviceManagement.DeviceType Type
        {
            get { return Api.Import.DeviceManagement.DeviceType.StopMotion; }
        }

        public override DeviceGroup Group
        {
            get { return DeviceGroup.VirtualDeviceGroup; }
        }

        protected override void EnumerateDevices()
        {
            // Snapshot of the current items. Each one found again is removed from this snapshot,
            // and whatever is left at the end is removed from _items.
            List<Object> list = _items.ToList();

            foreach (PinnacleDevice device in _deviceDetector.GetPinnacleDevices())
            {
                if (_items.Contains(device))
                {
                    list.Remove(device);
                }
                else
                {
                    ControllableDevice controllableDevice = device as ControllableDevice;
                    if (controllableDevice != null)
                    {
                        // A controllable device is activated briefly, if it was not already, so
                        // IsCameraMode can be read. It is then returned to its earlier state, and
                        // only devices in camera mode are listed.
                        bool alreadyActivated = controllableDevice.IsActivated;
                        if (alreadyActivated == false)
                            controllableDevice.Activate();

                        // A controllable device not in camera mode stays out of _items and is
                        // checked again on the next enumeration.
                        if (controllableDevice.IsCameraMode == true)
                            _items.Add(controllableDevice);

                        if (alreadyActivated == false)
                            controllableDevice.Deactivate();
                    }
                    else
                    {
                        _items.Add(device);
                    }
                }
            }

            foreach (Object item in list)
                _items.Remove(item);
        }
    }
}
