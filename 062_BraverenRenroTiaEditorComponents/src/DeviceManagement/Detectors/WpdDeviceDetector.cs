/*
 * Tracks Windows Portable Devices through the COM device manager and keeps a list of WpdDevice
 * entries, which GetDevices copies out under a lock. Register hooks WM_DEVICECHANGE on the shared
 * Win32Hook and runs a full scan. When a matching device-interface arrival or removal comes in,
 * OnDeviceChanging starts a background thread that waits a second and rescans while holding the
 * list lock. UpdateDevices compares the devices it can open and name with the current list: it
 * adds new ones only on an arrival scan and removes every listed device not seen again. AddDevice
 * and RemoveDevice raise DeviceChanged once per actual change.
 */
using Braveren.AppFramework.InterOp;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Wpd;
using PortableDeviceApiLib;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{

	public class WpdDeviceDetector : DeviceDetector
	{
		#region Members

		/// <summary>
		/// Shared window-message hook supplied by the caller; this detector adds and removes its
		/// own WM_DEVICECHANGE handler on it.
		/// </summary>
		protected Win32Hook				_hook;	
        /// <summary>
        /// COM manager used to enumerate device ID strings; UpdateDevices returns false at once if
        /// it is null.
        /// </summary>
        private PortableDeviceManagerClass _deviceManager;
        /// <summary>
        /// Current device list. It also serves as the lock object for the copy in GetDevices, for
        /// changes in AddDevice and RemoveDevice, and for the whole rescan in InnerThread.
        /// </summary>
        private List<WpdDevice>   _devices = new List<WpdDevice>();

        #endregion

        #region Constructor

        public WpdDeviceDetector(Win32Hook hook)            
		{
            _deviceManager = new PortableDeviceManagerClass();
			_hook = hook;			
		}  

        #endregion

        #region Properties

        override public Api.Import.DeviceManagement.DeviceType DeviceType
		{
			get { return Api.Import.DeviceManagement.DeviceType.Wpd; }
		}
        #endregion

        #region Methods

        #region Override methods

        override public IEnumerable<MediaDevice> GetDevices()
        {
            // Returns a snapshot copy, so callers can enumerate it while a background rescan adds
            // or removes devices.
            List<MediaDevice> list = new List<MediaDevice>();
            lock (_devices)
            {
                foreach (WpdDevice device in _devices)
                    list.Add(device);
            }

            return list;
        }

        override public void Register()
		{
			// UnRegister runs first so that a repeated Register removes the earlier handler before
			// adding a new one.
			UnRegister();
			
			//Register as an HwndSource hook.			
			_hook.AddHandler(Win32Import.WM_DEVICECHANGE, new Func<int, IntPtr, IntPtr, Boolean>(OnDeviceChanging));
			// The initial scan counts as an arrival, so every device present at registration can
			// be added.
			UpdateDevices(true);
		}

		public override void UnRegister()
		{
			//Unregister Windows Message Handler				
			_hook.RemoveHandler(Win32Import.WM_DEVICECHANGE, new Func<int, IntPtr, IntPtr, Boolean>(OnDeviceChanging));
		}

		public override void Refresh()
		{
			// A forced rescan also counts as an arrival, so new devices are added as well as
			// missing ones removed.
			UpdateDevices(true);
		}

		#endregion

		#region Callbacks
        /// <summary>
        /// Returns true when at least one device was added or removed during this scan.
        /// </summary>
        protected virtual Boolean UpdateDevices(Boolean deviceArrival)
        {
            List<WpdDevice> removedDevices = new List<WpdDevice>();

            // Starts by assuming every known device is gone. Each device found again is taken off
            // this list, and whatever remains is removed at the end. Example: known {A, B}, and an
            // arrival scan finds B and C. A is removed, C is added and B stays.
            removedDevices.AddRange(_devices);
            Boolean update = false;

            if (_deviceManager == null) 
            { 
                return false; 
            }
            _deviceManager.RefreshDeviceList();
            uint count = 0;
            // The first call, with a null array, only obtains the count; the second call fills an
            // array of that size.
            _deviceManager.GetDevices(null, ref count);
            if (count > 0)
            {
                string[] devices = new string[count];
                _deviceManager.GetDevices(devices, ref count);

                foreach (String device in devices)
                {
                    if (!String.IsNullOrEmpty(device))
                    {
                        String deviceId = device.ToLower();
                        // IDs are compared in lower case, and any ID containing either substring
                        // is skipped entirely.
                        if (!deviceId.Contains("wpdbusenum") && !deviceId.Contains("volume"))
                        {
                            PortableDeviceClass mPortableDeviceClass = new PortableDeviceClass();
                            /*
                             * Connect to the portable device 
                             * device ID
                             * ClientInformation (PortableDeviceValues,  pClientInformation) Information about the client application that is connecting to the WPD service, such as the client name, client version, and the time of the connection
                             */
                            IPortableDeviceValues ppClientInformation = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValuesClass();
                            // Each device is opened with empty client information. A device that
                            // cannot be opened is skipped and the scan goes on.
                            try
                            {
                                mPortableDeviceClass.Open(device, ppClientInformation);
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                            IPortableDeviceContent mPortableDeviceContent;
                            mPortableDeviceClass.Content(out mPortableDeviceContent);
                            // some  device (such as printers) doesnt allow  to access their content
                            if (mPortableDeviceContent != null)
                            {
                                IPortableDeviceProperties properties;
                                mPortableDeviceContent.Properties(out properties);
                                if (properties != null)                                                                    
                                {
                                    IPortableDeviceValues mPortableDeviceValues;
                                    // Reads the properties of the root object "DEVICE", the same
                                    // ID as WpdFolderDeviceItem.RootIdentifier, passing no key
                                    // filter.
                                    properties.GetValues("DEVICE", null, out mPortableDeviceValues);
                                    if (mPortableDeviceValues != null)
                                    {
                                        String deviceFriendlyName;
                                        mPortableDeviceValues.GetStringValue(ref WpdPropertyKeys.WPD_DEVICE_FRIENDLY_NAME, out deviceFriendlyName);
                                        // Falls back to the object name when the friendly name is
                                        // empty; a device with neither name is not listed.
                                        if (String.IsNullOrEmpty(deviceFriendlyName))
                                        {
                                            mPortableDeviceValues.GetStringValue(ref WpdPropertyKeys.WPD_OBJECT_NAME, out deviceFriendlyName);
                                        }
                                        if (!String.IsNullOrEmpty(deviceFriendlyName))
                                        {
                                            WpdDevice wpdDevice = new WpdDevice(deviceFriendlyName, device);
                                            
                                            // A device found again is kept by removing it from the
                                            // removal list. A new device is added only on an
                                            // arrival scan; on a removal scan it is ignored until
                                            // a later arrival or Refresh.
                                            if (_devices.Contains(wpdDevice))
                                            {
                                                removedDevices.Remove(wpdDevice);
                                            }
                                            else if (deviceArrival == true)
                                            {
                                                update |= AddDevice(wpdDevice);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Any device not seen in this scan is removed whether the scan was for arrival or
            // removal. This includes devices that failed to open or had no readable name.
            foreach (WpdDevice wpdDevice in removedDevices)
            {
                update |= RemoveDevice(wpdDevice);
            }
            return update;
        }
        

        /// <summary>
        /// Handler for WM_DEVICECHANGE. wParam carries the event code, and lParam points to a
        /// DEV_BROADCAST header whose device type is the Int32 at byte offset 4.
        /// </summary>
        virtual protected Boolean OnDeviceChanging(Int32 msg, IntPtr wParam, IntPtr lParam)
        {
            DbtHookAction action = (DbtHookAction)(Int32)wParam;
            if (action == DbtHookAction.DBT_DEVICEARRIVAL ||
                action == DbtHookAction.DBT_DEVICEREMOVECOMPLETE)
            {
                Int32 deviceType = Marshal.ReadInt32(lParam, 4);
                if (deviceType == Win32Import.DBT_DEVTYP_DEVICEINTERFACE)
                {
                    DEV_BROADCAST_DEVICEINTERFACE info = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));
                    // Only device-interface notifications for this one class GUID start a rescan;
                    // all other notifications are ignored.
                    if (info != null && info.dbcc_classguid == new Guid("A5DCBF10-6530-11D2-901F-00C04FB951ED"))
                        StartDeviceChangedThread(action == DbtHookAction.DBT_DEVICEARRIVAL);
                }
            }
            return false;
        }
		/// <summary>
		/// The rescan runs on a new background thread.
		/// </summary>
		protected void StartDeviceChangedThread(object deviceArrival)
		{
			Thread thread = new Thread(InnerThread);
			// IsBackground lets the process exit without waiting for the thread. The arrival flag
			// travels boxed as an object and is unboxed in InnerThread.
			thread.IsBackground = true;
			thread.Start(deviceArrival);
		}
        /// <summary>
        /// Adds the device only if it is not already listed, and raises DeviceChanged only when the
        /// list really changed. The event is raised after AddDevice's own lock is released, but
        /// during InnerThread the outer lock on _devices is still held.
        /// </summary>
        private Boolean AddDevice(WpdDevice device)
        {
            Boolean ret = false;

            lock (_devices)
            {
                if (_devices.Contains(device) == false)
                {
                    _devices.Add(device);
                    ret = true;
                }
            }

            if (ret == true)
                RaiseDeviceChanged(this, EventArgs.Empty);

            return ret;
        }

        /// <summary>
        /// Mirrors AddDevice: removes the device only if it is listed, and raises DeviceChanged
        /// only when one was removed, under the same lock conditions.
        /// </summary>
        private Boolean RemoveDevice(WpdDevice device)
        {
            Boolean ret = false;

            lock (_devices)
            {
                if (_devices.Contains(device))
                {
                    _devices.Remove(device);
                    ret = true;
                }
            }

            if (ret == true)
                RaiseDeviceChanged(this, EventArgs.Empty);

            return ret;
        }
        private void InnerThread(Object deviceArrival)
        {
            // The one-second pause comes before the scan, so the device list is read after the
            // wait rather than at the moment of the notification.
            Thread.Sleep(1000);

            // Holding the list lock for the whole scan stops two notification threads from
            // rescanning at once, and blocks GetDevices until the scan ends. The nested locks in
            // AddDevice and RemoveDevice re-enter on the same thread.
            lock (_devices)
            {
                UpdateDevices((Boolean)deviceArrival);
            }
        }

        #endregion

        #endregion
    }
}
