using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using DiscImporter;

using Braveren.LocalizationTools;
using Braveren.AppFramework.InterOp;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.RenroTia.EditorComponents.Import.Win32DllImport;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using DriveType = System.IO.DriveType;


namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{
	/// <summary>
	/// This class implements the detection of HDD devices.
	/// </summary>
	class HDDDetector : DeviceDetector
	{
		#region Private members

		/// <summary>
		/// Windows hook to catch devices state changes.
		/// </summary>
		protected Win32Hook _hook;

		/// <summary>
		/// List of devices.
		/// </summary>
		private List<HDDDevice> _devices = new List<HDDDevice>();

		/// <summary>
		/// Lock object.
		/// </summary>
		private Object _lock = new Object();

		/// <summary>
		/// Dispatcher for UI events.
		/// </summary>
		private Dispatcher _dispatcher;

        #endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="HDDDetector"/> class.
		/// </summary>
		/// <param name="hook">The hook object for receive windows messages.</param>
		public HDDDetector(Win32Hook hook)
        {
			_hook = hook;
			// Captures the dispatcher of the creating thread, so the detector must be built on the
			// UI thread for events to reach it.
			_dispatcher = Dispatcher.FromThread(System.Threading.Thread.CurrentThread);
        }

		#region Private Methods

		/// <summary>
		/// Adds a new device.
		/// Fires the <see cref="EventHandler"/> DeviceChanged.
		/// </summary>
		/// <param name="device">The device to add.</param>
		/// <returns>True if device was added to list, otherwise false.</returns>
		private bool AddDevice(HDDDevice device)
		{
			bool isUpdated = false;
			// Locks the same object as GetDevices and RemoveDevice so the list is not read while it
			// is being changed.
			lock (_devices) {
				if (!_devices.Contains(device)) {
					_devices.Add(device);
					isUpdated = true;
				}
			}
			
			if (isUpdated) {
				// DeviceChanged is raised asynchronously on the UI thread, after the lock is
				// released, because the caller may be a background thread.
				_dispatcher.BeginInvoke(new ThreadStart(() =>
				{
                    this.RaiseDeviceChanged(this, EventArgs.Empty);
				}));
			}
			return isUpdated;		
		}

		/// <summary>
		/// Removes device.
		/// </summary>
		/// <param name="device">The device to remove.</param>
		/// <returns>True if device was removed from list, otherwise false.</returns>
		private bool RemoveDevice(HDDDevice device)
		{
			bool isUpdated = false;
			lock (_devices) {
				if (_devices.Contains(device)) {
					// Removal relies on HDDDevice equality, since the object passed in is usually
					// a fresh instance rather than the stored one.
					_devices.Remove(device);
					isUpdated = true;
				}
			}
			
			if (isUpdated) {
				_dispatcher.BeginInvoke(new ThreadStart(() =>
				{
					this.RaiseDeviceChanged(this, EventArgs.Empty);
				}), null);
			}
			return isUpdated;
		}

		/// <summary>
		/// Checks if folder DCIM exists.
		/// </summary>
		/// <param name="driveLetter">Drive letter.</param>
		/// <returns>Returns first subdirectory or null if DCIM doesn't exists.</returns>
        private string CheckDCIM(string driveLetter)
        {
            try
            {
                // Throws if DCIM is missing, which is caught below and turned into a null result.
                string[] subDirectories = Directory.GetDirectories(Path.Combine(driveLetter, "DCIM"));
                if (subDirectories.Length > 0)
                {
                    // Keeps the last path segment; for example "E:\DCIM\100CANON" gives
                    // "100CANON".
                    string[] pathParts = subDirectories[0].Split('\\');
                    return pathParts[pathParts.Length - 1];
                }
            }
			catch (IOException e)
			{
				// Other exception types, apart from access denied, are not caught here and propagate
				// to the caller.
				System.Diagnostics.Debug.WriteLine(e.Message);
			}
			catch (UnauthorizedAccessException e)
			{
				System.Diagnostics.Debug.WriteLine(e.Message);
			}
            return null;
        }

		/// <summary>
		/// Gets name of device to display.
		/// </summary>
		/// <param name="volumeName">Volume name.</param>
		/// <param name="driveLetter">Drive letter.</param>
		/// <returns>Returns device name as volume name with drive letter if DCIM doesn't exists, else subfolder name.</returns>
		private string GetDeviceName(string volumeName, string driveLetter)
        {
			string deviceName = CheckDCIM(driveLetter);
			if (deviceName == null)
			{
				// For example a volume "Data" on "E:" becomes "Data (E:)".
				return string.Format("{0} ({1})", volumeName, driveLetter);
			}
			else 
			{
				return deviceName;
			}
        }

		/// <summary>
		/// Gets uniq volume id.
		/// </summary>
		/// <param name="driveLetter">Drive letter.</param>
		/// <returns>Returns uniq volume id.</returns>
        public string GetVolumeSerial(string driveLetter)
        {
            uint serialNumber = 0;
            uint maxcomplen = 0;
            StringBuilder volumeLabel = new StringBuilder(256);
            uint fileSystemFlags = 0;
            StringBuilder fileSystemName = new StringBuilder(256);

            // The return value is ignored; on failure serialNumber stays 0, so every such volume
            // gets the id "0".
            Win32Import.GetVolumeInformation(driveLetter, volumeLabel, (uint)volumeLabel.Capacity, out serialNumber, out maxcomplen, out fileSystemFlags, fileSystemName, (uint)fileSystemName.Capacity);
            // The serial number becomes the device id, so a reformatted volume shows up as a new
            // device.
            return Convert.ToString(serialNumber);
        }

        /// <summary>
        /// Updates the device list.
        /// </summary>
        /// <param name="deviceArrival">Whether a device has been added or removed.</param>
        /// <returns>True if list was changed, otherwise false.</returns>
        protected virtual bool UpdateDevices(bool deviceArrival)
        {
			bool isListChanged = false;
			// This lock is separate from the list lock; InnerThread already holds this lock
			// before calling in here.
			lock (_lock) {
				List<HDDDevice> deletedDevices = new List<HDDDevice>();
				// Copy of the current devices; each one still present is removed, and what remains
				// at the end is treated as unplugged.
				deletedDevices.AddRange(_devices);

				DriveInfo[] logicalDrives = DriveInfo.GetDrives();
				if (logicalDrives == null)
				{
					return isListChanged;							
				}

				foreach (var drive in logicalDrives) 
				{
					// A: and B: are skipped, which avoids touching floppy drives.
					if (drive.Name.ToUpper() == "A:\\" || drive.Name.ToUpper() == "B:\\") 
					{
						continue;
					}
					switch (drive.DriveType) 
					{
						case DriveType.Fixed:
						case DriveType.Removable:
                            if (drive.RootDirectory != null && !string.IsNullOrEmpty(drive.Name) && HDDDevice.IsHddDevice(drive.RootDirectory) == true)
                            {
                                // "E:\" becomes "E:", the form used in display names.
                                string driveLetter = drive.Name.Replace(@"\", string.Empty).Trim();

                                string volumeLabel = drive.VolumeLabel;
                                if (volumeLabel == null)
                                {
                                    volumeLabel = string.Empty;
                                }
                                // Unlabelled volumes fall back to a localized generic name that
                                // depends on the drive type.
                                if (volumeLabel == string.Empty)
                                {
                                    if (drive.DriveType == System.IO.DriveType.Fixed)
                                    {
                                        volumeLabel = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.Browser.TreeShell.GetDriveDisplayName.Local Disk");
                                    }
                                    else if (drive.DriveType == System.IO.DriveType.Removable)
                                    {
                                        volumeLabel = LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.Browser.TreeShell.GetDriveDisplayName.Removable Disk");
                                    }
                                }
                                string displayName = GetDeviceName(volumeLabel, driveLetter);

                                string deviceId = GetVolumeSerial(drive.Name);                                
                                // Matching against the existing list depends on HDDDevice equality
                                // over these values; a changed label or DCIM folder can make the
                                // same drive look new.
                                HDDDevice device = new HDDDevice(displayName, deviceId, drive.RootDirectory.Name);
                                if (deletedDevices.Contains(device))
                                {
                                    deletedDevices.Remove(device);
                                }
                                else
                                {
                                    // AddDevice reports false if an equal device is already
                                    // listed, so isListChanged only grows on real additions.
                                    isListChanged |= AddDevice(device);
                                }
                            }
							break;
					}
				}
				// remove extra devices
				foreach (HDDDevice device in deletedDevices) {
					isListChanged |= RemoveDevice(device);
				}
			}
			return isListChanged;
        }

		/// <summary>
		/// Find a device in the list using name of the drive 
		/// </summary>
		/// <param name="driveLetter">Name of the drive (like 'C')</param>
		/// <returns>Device if found, else returns null.</returns>
		private HDDDevice FindDeviceByDriveLetter(string driveLetter)
		{
			HDDDevice device = null;
			foreach (HDDDevice item in _devices) {
				if (item.DriveLetter.Equals(driveLetter, StringComparison.OrdinalIgnoreCase)) {
					device = item;
					break;
				}
			}
			return device;
		}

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
				int deviceType = System.Runtime.InteropServices.Marshal.ReadInt32(lParam, 4);
				if (deviceType == Win32Import.DBT_DEVTYP_DEVICEINTERFACE)
				{
					DEV_BROADCAST_DEVICEINTERFACE deviceInterface = (DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_DEVICEINTERFACE));

					// Device-interface arrivals of the class handled by PinnacleDeviceDetector are
					// ignored here; every other interface class triggers a volume rescan.
					if (deviceInterface.dbcc_classguid != new Guid("65E8773D-8F56-11D0-A3B9-00A0C9223196"))
					{
						StartDeviceChangedThread(action == DbtHookAction.DeviceArrival);
					}
				}
			}
			// Always false, so the message is still passed on to the other handlers.
			return false;
		}
        #endregion

		#region Public Methods

		/// <summary>
		/// Gets the type of the device this detector is detecting.
		/// </summary>
		/// <value>
		/// The type of the device this detector is detecting.
		/// </value>
		public override DeviceType DeviceType
		{
			get
			{
				return Api.Import.DeviceManagement.DeviceType.HardDrive;
			}
		}

		/// <summary>
		/// Gets the available media devices.
		/// </summary>
		/// <returns>Returns collection of detected devices.</returns>
		public override IEnumerable<MediaDevice> GetDevices()
		{
			List <MediaDevice> result = new List<MediaDevice>();
			// A copy is returned so callers can enumerate it while background threads change the
			// list.
			lock (_devices) {
				foreach (HDDDevice device in _devices) {
					result.Add(device);
				}
			}
			return result;
		}

        /// <summary>
        /// Starts the thread in which the device list is updated,.
        /// </summary>
        /// <param name="deviceArrival">
        /// True if added, false if removed. 
        /// </param>
        protected void StartDeviceChangedThread(object deviceArrival)
        {
			// Each notification starts its own thread; several arrivals in a row lead to several
			// overlapping rescans, serialized by the locks.
			Thread thread = new Thread(new ParameterizedThreadStart(InnerThread));
            thread.IsBackground = true;
            thread.Priority = ThreadPriority.BelowNormal;
            thread.Name = "Volume device detection thread.";
            thread.Start(deviceArrival);
        }

        private void InnerThread(object deviceArrival)
        {
            // Waits a second so a newly attached volume can finish mounting before the drives are
            // enumerated.
            System.Threading.Thread.Sleep(1000);
			lock (_lock) {
				UpdateDevices((bool)deviceArrival);
			}
        }

		/// <summary>
		/// Registers the class for monitoring the volume systems.
		/// </summary>
		public override void Register()
		{
			// Removing the handler first keeps repeated Register calls from adding it twice.
			UnRegister();
			this._hook.AddHandler(Win32Import.WM_DEVICECHANGE, OnDeviceChanging);
			// The first scan runs synchronously on the calling thread.
			UpdateDevices(true);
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
			UpdateDevices(true);
		}

        #endregion
    }
}
