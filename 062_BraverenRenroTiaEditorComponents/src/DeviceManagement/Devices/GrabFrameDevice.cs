/*
 * Virtual device whose items mirror the devices reported by a grab-frame detector. The constructor
 * binds to the creating thread's dispatcher and subscribes to detector changes. While the device
 * is activated, each change schedules EnumerateDevices on that dispatcher, which adds newly
 * detected devices to _items and removes ones that are gone. Selection changes keep _currentDevice
 * pointing at the selected PinnacleDevice, or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors;
using System.Threading;
using GS = Braveren.RenroTia.EditorComponents.Import.DeviceManagement;
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class GrabFrameDevice : VirtualDevice
    {
        protected GS.Detectors.GrabFrameDevicesDetector _deviceDetector;
        protected Dispatcher _dispatcher;
        protected PinnacleDevice _currentDevice;

        // -----------------------------
        #region CTOR
        // -----------------------------

        public GrabFrameDevice(
            string name,
            string identifier,
            DeviceDetector deviceDetector) 
            : base(name, identifier) 
        {
            // Captures the constructing thread's dispatcher, so detector events raised on any
            // thread re-enumerate on this thread.
            _dispatcher = Dispatcher.FromThread(Thread.CurrentThread);
            // The detector must be a GrabFrameDevicesDetector; any other type leaves the field
            // null and the next line throws.
            _deviceDetector = deviceDetector as GS.Detectors.GrabFrameDevicesDetector;
            _deviceDetector.DeviceChanged += new EventHandler(OnPinnacleDevicesListChanged);
            SelectedItemChanged += new EventHandler(OnSelectedItemChanged);
        }

        #endregion // End of CTORS
        
        
       
        // -------------------------
        #region INamedObject
        // -------------------------

        public override bool OnlyItemsWorkable
        {
            get
            {
                return false;
            }
        }

        #endregion // End of INamedObject



        // -------------------------
        #region DeviceItem
        // -------------------------

        public override DeviceType Type
        {
            get { return DeviceType.GrabFrameDevice; }
        }

        public override DeviceGroup Group
        {
            get { return DeviceGroup.VirtualDeviceGroup; }
        }

        #endregion // End of DeviceItem



        // --------------------------------
        #region Base_Device_Item impl.
        // --------------------------------

        public override void Activate()
        {
            EnumerateDevices();
            // Items are filled synchronously before the flag is set, so change events that arrive
            // during activation are ignored until then.
            base._isActivated = true;
        }

        public override void Deactivate()
        {
            // Only clears the flag: current items stay in the list but are no longer updated.
            base._isActivated = false;
        }

        public void UpdateDevicesList()
        {
            // BeginInvoke queues the enumeration and returns at once, so callers on other threads
            // never touch _items directly.
            _dispatcher.BeginInvoke(DispatcherPriority.Normal, (ThreadStart)EnumerateDevices);
        }

        protected virtual void EnumerateDevices()
        {
            // Starts by assuming every current item is gone, strikes off each device that is still
            // detected, appends new ones and removes whatever is left. Example: items [A, B] with
            // detected [B, C] leaves toRemove as [A] and items as [B, C].
            List<object> toRemove = _items.ToList();

            foreach (var d in _deviceDetector.GetPinnacleDevices())
            {
                if (_items.Contains(d))
                {
                    toRemove.Remove(d);
                }
                else
                {
                    _items.Add(d);
                }
            }
            
            foreach (var item in toRemove)
            {
                _items.Remove(item);
            }
        }

        #endregion // End of Base_Device_Item impl.

        
        
        // --------------------------
        #region Event handlers
        // --------------------------

        void OnPinnacleDevicesListChanged(object sevder, EventArgs e)
        {
            if (_isActivated)
            {
                UpdateDevicesList();
            }
        }

        void OnSelectedItemChanged(object sender, EventArgs e)
        {
            if (SelectedItem is PinnacleDevice)
            {
                _currentDevice = SelectedItem as PinnacleDevice;
            }
            else
            {
                _currentDevice = null;
            }
        }

        #endregion // End of Event handlers
    }
}
