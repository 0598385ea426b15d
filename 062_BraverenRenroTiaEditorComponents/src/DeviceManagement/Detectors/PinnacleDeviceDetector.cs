using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using System.IO;
using System.Runtime.InteropServices;

using CyriRel;

using Braveren.AppFramework.InterOp;

using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.RenroTia.EditorComponents.Import.Win32DllImport;
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{
    /// <summary>
    /// This class implements the detection of Pinnacle devices.
    /// </summary>
    /// 
    public class PinnacleDeviceDetector : DeviceDetector
    {
        #region Private Members
        /// <summary>
        /// Windows hook to catch devices state changes.
        /// </summary>
        private Win32Hook _hook;

        /// <summary>
        /// List of devices.
        /// </summary>
        private Dictionary<Guid, MediaDevice> _devices = new Dictionary<Guid, MediaDevice>();

        /// <summary>
        /// Dispatcher for UI events.
        /// </summary>
        private Dispatcher _dispatcher;
        #endregion

        #region Public method
        /// <summary>
        /// Initializes a new instance of the <see cref="PinnacleDeviceDetector"/> class.
        /// </summary>
        /// <param name="hook">The hook object for receive windows messages.</param>
        public PinnacleDeviceDetector(Win32Hook hook)
        {
            this._hook = hook;
            // Events are later queued to this dispatcher, so the detector has to be created on the
            // UI thread.
            this._dispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
        }
        #endregion



        #region Public Properties

        /// <summary>
        /// Gets the type of the device this detector is detecting.
        /// </summary>
        public override DeviceType DeviceType
        {
            get
            {
                return Api.Import.DeviceManagement.DeviceType.GALROZA;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the available media devices.
        /// </summary>
        /// <returns>Returns collection of detected devices.</returns>
        public override IEnumerable<MediaDevice> GetDevices()
        {
            // Returns the live dictionary view; enumerating it while a rescan changes the
            // dictionary throws.
            return _devices.Values;
        }

        /// <summary>
        /// Registers the class for monitoring the volume systems.
        /// </summary>
        public override void Register()
        {
            this._hook.AddHandler(Win32Import.WM_DEVICECHANGE, OnDeviceChanging);
            UpdateDeviceList();
        }

        /// <summary>
        /// Removes the monitoring the volume systems.
        /// </summary>
        public override void UnRegister()
        {
            this._hook.RemoveHandler(Win32Import.WM_DEVICECHANGE, OnDeviceChanging);
        }

        /// <summary>
        /// Refreshes devices list.
        /// </summary>
        public override void Refresh()
        {
            // Queued at background priority on the UI thread, so the list is not yet updated when
            // this method returns.
            this._dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(this.UpdateDeviceList));
        }

        /// <summary>
        /// Check whether the detector supports the type of the device.
        /// </summary>
        /// <param name="checkedType">Device type.</param>
        /// <returns>True if supports, otherwise false.</returns>
        public override bool IsSupportsType(DeviceType checkedType)
        {
            // One detector serves three device types, not only GALROZA.
            return checkedType == Api.Import.DeviceManagement.DeviceType.GALROZA || 
                checkedType == Api.Import.DeviceManagement.DeviceType.SonyRicoh || 
                checkedType == Api.Import.DeviceManagement.DeviceType.Panasonic;
        }

        /// <summary>
        /// Removes all devices and releases the capture manager.
        /// </summary>
        public override void Dispose()
        {
			// Keys are copied first because RemoveDevice changes the dictionary, which cannot be
			// done while enumerating it.
			List<Guid> _devicesGuids = new List<Guid>();
			foreach (KeyValuePair<Guid, MediaDevice> entry in _devices) {
				_devicesGuids.Add(entry.Key);
			}
			foreach (Guid guid in _devicesGuids) {
				RemoveDevice(guid);
			}
			// Runs after all devices are removed and disposed, so no device remains that uses the
			// capture manager.
			CaptureManager2.DisposeManager();
        }
        #endregion

        #region Private Methods		
		/// <summary>
		/// Method uses for devices status changed notifications from the system.
		/// </summary>
		/// <param name="msg">The specified identifier for the message.</param>
		/// <param name="wParam">Additional message information. The Contents of this parameter depend on the value of the Msg parameter.</param>
		/// <param name="lParam">Additional message information. The Contents of this parameter depend on the value of the Msg parameter.</param>
		/// <returns></returns>
        private bool OnDeviceChanging(int msg, IntPtr wParam, IntPtr lParam)
        {
			DbtHookAction action = (DbtHookAction)(int)wParam;
			if (action == DbtHookAction.DeviceArrival || action == DbtHookAction.DeviceRemoveComplete)
            {
				// Offset 4 is the device-type field of the broadcast header; only device-interface
				// messages carry a class GUID.
				int deviceType = System.Runtime.InteropServices.Marshal.ReadInt32(lParam, 4);
				if (deviceType == Win32Import.DBT_DEVTYP_DEVICEINTERFACE)
				{
					DEV_BROADCAST_DEVICEINTERFACE deviceInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
					bool pinacleDevice = deviceInterface.dbcc_classguid == new Guid("65E8773D-8F56-11D0-A3B9-00A0C9223196");
					bool ricoDevice = deviceInterface.dbcc_classguid == new Guid("a5dcbf10-6530-11d2-901f-00c04fb951ed");
					if (pinacleDevice || ricoDevice)
					{
						DebugLog.Trace(DebugLog.GalrozaDeviceUser, CyriRel.DebugLog.VerboseLevel, String.Format("(WM_DEVICECHANGE)  {0}.\n", action));
						// Arrivals, and any event from the second class, are rescanned after a
						// delay; removals of the first class rescan at once on the message thread.
						StartDetectionThread(action == DbtHookAction.DeviceArrival || ricoDevice);
					}
				}
            }
            return false;
        }

        private void StartDetectionThread(bool isThreadNeeded)
        {
           
            if (isThreadNeeded)
            {
				Thread thread = new Thread(new ThreadStart(this.UpdateThreadProcess));
                thread.Priority = ThreadPriority.BelowNormal;
                thread.Name = "Pinnacle device detection thread.";
                thread.IsBackground = true;
                thread.Start();
            }
            else
            {
                this.UpdateDeviceList();
            }
        }
        private void UpdateThreadProcess()
        {
            // Gives the hardware 1.5 seconds to finish enumerating before the capture manager is
            // asked for devices.
            Thread.Sleep(1500);
            // The rescan itself is moved back onto the UI thread, so UpdateDeviceList always runs
            // there from this path.
            this._dispatcher.BeginInvoke(DispatcherPriority.Background, new ThreadStart(this.UpdateDeviceList));
        }

        /// <summary>
        /// Updates list of devices.
        /// </summary>
        private void UpdateDeviceList()
        {
            lock (_devices)
            {
				List<Guid> prevDevices = new List<Guid>();
                prevDevices.AddRange(_devices.Keys );

                // Reading Instance here forces the manager to exist before devices are enumerated.
                CaptureManager2 instance = CaptureManager2.Instance;

                ObservableCollection<GalrozaDeviceInfo> deviceInfoList = CaptureManager2.EnumerateDeviced();
                foreach (GalrozaDeviceInfo info in deviceInfoList)
                {
                    // Devices are matched by their Id GUID; ones still present are struck off and
                    // remain untouched.
                    if (prevDevices.Contains(info.Id))
                    {
                        prevDevices.Remove(info.Id);
                    }
					else
					{					
						AddDevice(info);						
                    }
                }

                // Ids not reported by the capture manager any more are treated as unplugged.
                foreach (Guid id in prevDevices)
                {
                    RemoveDevice(id);
                }
            }
        }



        /// <summary>
        /// Adds a new device.
        /// Fires the <see cref="EventHandler"/> DeviceChanged.
        /// </summary>
        /// <param name="deviceInfo">Info about device to create.</param>
        private void AddDevice(GalrozaDeviceInfo deviceInfo)
        {
            lock (_devices)
            {
                if (deviceInfo != null)
                {
                    PinnacleDevice device = PinnacleDevice.Create(deviceInfo);
                    // A duplicate id keeps the existing entry, but the created device is still
                    // logged and the change event still raised.
                    if (!_devices.ContainsKey(deviceInfo.Id))
					{
                        _devices.Add(deviceInfo.Id, device);
                    }

                    DebugLog.Trace(DebugLog.GalrozaDeviceUser, CyriRel.DebugLog.VerboseLevel, String.Format("GalrozaDeviceDetector : added {0}.\n", device));
                    RaiseDeviceChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Removes device.
        /// Fires the <see cref="EventHandler"/> DeviceChanged.
        /// </summary>
        /// <param name="id">Device id.</param>
        private void RemoveDevice(Guid id)
        {
            lock (_devices)
            {
                if (_devices.ContainsKey(id))
                {
                    PinnacleDevice device = _devices[id] as PinnacleDevice;
                    // Deactivate and the disconnect event run before the entry is removed, so
                    // listeners still find the device in the list.
                    device.Deactivate();
                    device.RaiseDisconnectingEvent();
                    _devices.Remove(id);
                    DebugLog.Trace(DebugLog.GalrozaDeviceUser, CyriRel.DebugLog.VerboseLevel, String.Format("GalrozaDeviceDetector : removed {0}.\n", device));
                    RaiseDeviceChanged(this, EventArgs.Empty);
                    // Disposed only after DeviceChanged, so handlers reacting to the event do not
                    // get a disposed object.
                    device.Dispose();
                }
            }
        }
        #endregion
    }
}
