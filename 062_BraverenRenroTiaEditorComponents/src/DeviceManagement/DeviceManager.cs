/*
 * Keeps the list of import devices known to the editor and the device the user has selected. The
 * constructor builds one detector per enabled device type and seeds the list from each detector.
 * It then listens to the detectors' events, and RefreshDevices compares what a detector reports
 * with the list, removing and adding entries and raising DeviceChanged for each. The _devices list
 * also serves as the lock object for both the list and the current device. DeviceChanged and the
 * current-device events are raised while that lock is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.CancelAutoplay;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Wpd;
using Braveren.AppFramework;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using System.Windows.Interop;
using Braveren.RenroTia.ElromexTools;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement
{
    /// <summary>
    /// device management
    /// </summary>
    public class DeviceManager : IDeviceViewer, IPublicInterface, ICurrentDeviceChanger, IDisposable
    {

        /// <summary>
        /// Read and written only under lock(_devices) through CurrentDevice; null means no device
        /// is selected.
        /// </summary>
        private MediaDevice _currentDevice = null;
        private IAutoplayController _autoplayController;
        /// <summary>
        /// Detectors in creation order; CreateDetector looks up earlier entries here, so a detector
        /// that wraps another must be created after it.
        /// </summary>
        private List<DeviceDetector> _detectors = new List<DeviceDetector>();
        /// <summary>
        /// Kept sorted by DeviceType after each add, and used as the monitor for every lock in this
        /// class, so it is cleared and refilled rather than replaced.
        /// </summary>
        private List<MediaDevice> _devices = new List<MediaDevice>();

        public delegate void ImportDeviceChangedEventHandler(object sender, DeviceChangeEventArgs e);

        public DeviceManager(Win32Hook hook)
        { 
            // Published before any detector is created, so this instance is reachable through
            // PublicInterface from this point on.
            PublicInterface.Publish<IDeviceViewer>(this);
            PublicInterface.Publish<ICurrentDeviceChanger>(this);
            
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            // Order matters here: HardDriveOnly comes before VHS, and Pinnacle comes before
            // GrabFrame and StopMotion, because CreateDetector builds those types on top of the
            // detector already registered.
            List<DeviceType> deviceTypes = new List<DeviceType>()
            {
               DeviceType.HottoImport,
               DeviceType.HardDriveOnly,
               DeviceType.Pinnacle,
               DeviceType.MobileDevice,
               DeviceType.DVD_BD,
               DeviceType.GrabFrame,
               DeviceType.VHS,
               DeviceType.StopMotion,
               DeviceType.Cloud,
               DeviceType.MCLiveCapture
            };

            // VHS, StopMotion and Cloud are dropped when their feature flag is off; the remaining
            // types are always passed on to InitializeDeviceDetectors.
            if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.VHS))
            {
                deviceTypes.Remove(DeviceType.VHS);
            }

            if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.StopMotion))
            {
                deviceTypes.Remove(DeviceType.StopMotion);
            }

            if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.Cloud))
            {
                deviceTypes.Remove(DeviceType.Cloud);
            }
            
            InitializeDeviceDetectors(deviceTypes, hook);

            //Add registering for Media card detection 
            _autoplayController = new CompositeAutoplayController(new IAutoplayController[]
                {
                    new VolumeAutoplayController(),
                    new VideoCameraAutoplayHandler()
                })
            {
                // Created with IsEnabled false; the controller is exposed through
                // AutoplayController so it can be switched on later.
                IsEnabled = false
            };

            _autoplayController.RegisterAutoplayMonitor();
        }

        #region IDeviceViewer Members


        public IEnumerable<MediaDevice> Devices
        {
            get 
            {
                lock (_devices)
                {
                    // Returns a snapshot copy, so callers can enumerate it while detectors add or
                    // remove devices.
                    return _devices.ToArray();
                }
            }
        }

        public MediaDevice CurrentDevice
        {
            get 
            {
                lock (_devices)
                {
                    return _currentDevice;
                }
            }
            set 
            {
                lock (_devices)
                {
                    // Assigning the same reference does nothing and raises no event. Otherwise
                    // Begin fires before the swap and End after it, both inside the lock, so Begin
                    // handlers still see the old device.
                    if (!Object.ReferenceEquals(_currentDevice, value))
                    {
                        RaiseCurrentDeviceBeginChange();
                        _currentDevice = value;

                        RaiseCurrentDeviceEndChange();
                    }
                }
            }
        }

        public IAutoplayController AutoplayController
        {
            get { return _autoplayController;  }
        }

        public event EventHandler CurrentDeviceBeginChange;
        public event EventHandler CurrentDeviceEndChange;
        public event ImportDeviceChangedEventHandler DeviceChanged;

        public event EventHandler ImportWindowCloseCallBack;

        /// <summary>
        /// Description property
        /// </summary>
        public string Description
        {
            get
            {
                return "Device Manager";
            }
        }

        /// <summary>
        /// Refresh the device manager.  Check for new items.
        /// </summary>
        public void Refresh()
        {
            // Restart the device detector items.  This will detect new devices not loaded when the Device manager was loaded.
            foreach (DeviceDetector detector in _detectors)
            {
                detector.Refresh();
            }
            //  Refresh the current device if available.  Any new items will populate.
            if (CurrentDevice != null)
            {
                CurrentDevice.Refresh();
            }
        }

        #endregion

        #region Private methods

        private void InitializeDeviceDetectors(IEnumerable<DeviceType> deviceTypes, Win32Hook hook)
        {
            // Wall-clock start time for the trace message logged at the end.
            DateTime beforeTimestamp = DateTime.Now;

            foreach (var deviceType in deviceTypes)
            {
                // Null for a type with no matching case or when the wrapped detector is missing;
                // such types are skipped without error.
                var detector = CreateDetector(deviceType, hook);
                if (detector != null)
                {
                    detector.Register();
                    detector.DeviceChanged += OnDeviceChanged;
                    detector.DeviceItemsChanged += OnDeviceItemsChanged;
                    // Adding the detector here is what lets later types in the list find it
                    // through GetDeviceDetector.
                    _detectors.Add(detector);
                    lock (_devices)
                    {
                        // Seeds the list with what the detector already sees; no DeviceChanged
                        // events are raised for these initial devices.
                        _devices.AddRange(detector.GetDevices());
                    }
                }
            }
            // One sort after all detectors; SortDevices also drops the entries that AddDevice
            // would have rejected.
            SortDevices();

            TimeSpan span = DateTime.Now - beforeTimestamp;
            DebugLog.Trace(DebugLog.TraceUser, CyriRel.DebugLog.VerboseLevel, String.Format("[Call Time(MS)] DeviceManager.InitializeDeviceDetectors {0}\n", span.TotalMilliseconds));
        }

        private void OnDeviceChanged(object sender, EventArgs e)
        {
            // Events whose sender is not a DeviceDetector are ignored.
            var deviceDetector = sender as DeviceDetector;
            if (deviceDetector != null)
            {
                RefreshDevices(deviceDetector);
            }
        }

        /// <summary>
        /// Compares one detector's current devices with _devices. Example: the list holds A and B
        /// of types this detector supports, and the detector now reports B and C. B is matched as
        /// old, C is new and A is removed, so A gets a Disconnected event first and C a Connected
        /// one after.
        /// </summary>
        private void RefreshDevices(DeviceDetector deviceDetector)
        {
            List<MediaDevice> oldDevices = new List<MediaDevice>();
            List<MediaDevice> newDevices = new List<MediaDevice>();
            List<MediaDevice> removedDevices = new List<MediaDevice>();

            lock (_devices)
            {
                foreach (MediaDevice device in deviceDetector.GetDevices())
                {
                    //  Search for the new device in the list of current devices.
                    MediaDevice foundDevice = _devices.Find((MediaDevice dev) => { return device.Equals(dev); });
                    if (foundDevice != null)
                    {
                        oldDevices.Add(foundDevice);
                    }
                    else
                    {
                        newDevices.Add(device);
                    }
                }
                //  Check for any removed devices
                foreach (MediaDevice device in _devices)
                {
                    // Only devices of types this detector supports can be removed, so devices
                    // found by other detectors are left alone.
                    if (deviceDetector.IsSupportsType(device.Type))
                    {
                        if (!oldDevices.Contains(device))
                        {
                            removedDevices.Add(device);
                        }
                    }
                }

                //Remove Old Device
                foreach (MediaDevice mediaDevice in removedDevices)
                {
                    // Removals run before additions; RemoveDevice and AddDevice take the same lock
                    // again, which Monitor allows on the same thread.
                    RemoveDevice(mediaDevice);
                }

                //Add New Device
                foreach (MediaDevice mediaDevice in newDevices)
                {
                    AddDevice(mediaDevice);
                }
            }
        }

        private void RemoveDevice(MediaDevice device)
        {
            lock (_devices)
            {
                // Disconnected is raised before the selection is cleared, so DeviceChanged
                // handlers may still see this device as CurrentDevice.
                _devices.Remove(device);

                DeviceChangeEventArgs args = new DeviceChangeEventArgs(device, DeviceState.Disconnected);

                RaiseDeviceChanged(args);

                if (object.ReferenceEquals(CurrentDevice, device))
                {
                    // Goes through the setter so the Begin and End change events fire.
                    CurrentDevice = null;
                }
            }
        }

        private void AddDevice(MediaDevice device)
        {            
            // Pinnacle-type devices whose lower-cased name contains this substring are not added
            // and raise no event; SortDevices applies the same test.
            if (device != null && !string.IsNullOrEmpty(device.Name) && device.Name.ToLower().Contains("canon ") && device.Type == DeviceType.Pinnacle)
            {
                return;
            }

            lock (_devices)
            {
                _devices.Add(device);
                // Re-sorts after every add, so the new device is already in its DeviceType
                // position when Connected is raised.
                SortDevices();
                DeviceChangeEventArgs args = new DeviceChangeEventArgs(device, DeviceState.Connected);
                RaiseDeviceChanged(args);
            }
        }

        private void SortDevices()
        {
            // OrderBy is a stable sort, so devices of the same type keep their previous relative
            // order.
            List<MediaDevice> sortList = _devices.OrderBy<MediaDevice, DeviceType>(device => device.Type).ToList();

            List<MediaDevice> newList = new List<MediaDevice>();

            foreach (MediaDevice device in sortList)
            {
                if (!string.IsNullOrEmpty(device.Name) && device.Name.ToLower().Contains("canon ") && device.Type == DeviceType.Pinnacle)
                {
                    continue;
                }
                newList.Add(device);
            }  

            // Refilled in place rather than reassigned because _devices is the lock object.
            _devices.Clear();  
            _devices.AddRange(newList);

        }


        /// <summary>
        /// Only the device that equals the current selection gets RaiseDeviceItemsRefresh, and the
        /// loop stops at the first such match. Item changes on other devices are not forwarded
        /// here.
        /// </summary>
        private void OnDeviceItemsChanged(object sender, EventArgs e)
        {
            var deviceDetector = sender as DeviceDetector;
            if (deviceDetector != null)
            {
                foreach (MediaDevice device in deviceDetector.GetDevices())
                {
                    MediaDevice foundDevice = _devices.Find((MediaDevice dev) => { return device.Equals(dev); });
                    if (foundDevice != null)
                    {
                        if (Object.ReferenceEquals(CurrentDevice, foundDevice))
                        {
                            foundDevice.RaiseDeviceItemsRefresh();
                            break;
                        }
                    }
                }
            }
        }

        private void RaiseDeviceChanged(DeviceChangeEventArgs args)
        {
            if (DeviceChanged != null)
            {
                // Handlers run synchronously on the caller's thread, which in RemoveDevice and
                // AddDevice still holds the _devices lock.
                DeviceChanged(this, args);
            }
        }

        private DeviceDetector CreateDetector(DeviceType deviceType, Win32Hook hook)
        {
            DeviceDetector deviceDetector = null;
            switch (deviceType)
            {
                case DeviceType.RemovableVolume:
                    deviceDetector = new VolumeDeviceDetector(hook);
                    break;

                case DeviceType.DVD_BD:
                    deviceDetector = new DVDBDDeviceDetector(hook);
                    break;

                case DeviceType.MobileDevice:
                    deviceDetector = new WpdDeviceDetector(hook);
                    break;                    
                
                case DeviceType.HardDriveOnly:
                    deviceDetector = new FileSystemDeviceDetector(hook);
                    break;

                case DeviceType.Pinnacle:
                     deviceDetector = new PinnacleDeviceDetector(hook);
                     break;

                case DeviceType.VHS:
                     // Built on the already registered HardDriveOnly detector only if that
                     // detector is a VolumeDeviceDetector; otherwise no VHS detector is created.
                     VolumeDeviceDetector v2 = GetDeviceDetector(DeviceType.HardDriveOnly) as VolumeDeviceDetector;
                     if (v2 != null) deviceDetector = new ScanForMediaDetector(v2);                      
                     break;

                case DeviceType.StopMotion:
                case DeviceType.GrabFrame:
                     // GrabFrame and StopMotion both wrap the Pinnacle detector; if none is
                     // registered, neither type gets a detector.
                     PinnacleDeviceDetector cdd = GetDeviceDetector(DeviceType.Pinnacle) as PinnacleDeviceDetector;
                     if (cdd != null) {
                         if (deviceType == DeviceType.GrabFrame) {
                             deviceDetector = new GrabFrameDevicesDetector(cdd);
                         } else {
                             deviceDetector = new StopMotionDetector(cdd);
                         }
                     }              
                     break;
                case DeviceType.HottoImport:
                    deviceDetector = new HDDDetector(hook);
                    break;
                case DeviceType.Cloud:
                    deviceDetector = new CloudDetector();
                    break;
                case DeviceType.MCLiveCapture:
                    deviceDetector = new MCLiveCaptureDetector(hook);
                    break;
            }

            return deviceDetector;
        }

        private DeviceDetector GetDeviceDetector(DeviceType deviceType)
        {
            // Returns the first detector whose DeviceType matches, or null; only detectors already
            // added in InitializeDeviceDetectors can be found.
            foreach (DeviceDetector dtor in this._detectors)
            {
                if (deviceType == dtor.DeviceType) {
                    return dtor;
                }
            }
            return null; 
        }


        private void RaiseCurrentDeviceBeginChange()
        {
            if (CurrentDeviceBeginChange != null)
            {
                CurrentDeviceBeginChange(this, EventArgs.Empty);
            }
        }

        private void RaiseCurrentDeviceEndChange()
        {
            if (CurrentDeviceEndChange != null)
            {
                CurrentDeviceEndChange(this, EventArgs.Empty);
            }
        }

        public void RaiseCloseImportWindowEvent()
        {
            if (ImportWindowCloseCallBack != null)
            {
                // Raised with a null sender rather than this instance.
                ImportWindowCloseCallBack(null, new EventArgs());
            }
        }
        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            foreach (DeviceDetector detector in _detectors)
            {
                detector.Dispose();
            }
        }

        #endregion
    }
}
