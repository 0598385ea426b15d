using System;
using System.Collections.Generic;
using System.Linq;

using DiscImporter;

using Braveren.AppFramework.InterOp;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.RenroTia.EditorComponents.Import.Win32DllImport;
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{
	/// <summary>
	/// This class implements the detection of DVD and BD devices.
	/// </summary>
	class DVDBDDeviceDetector : VolumeDeviceDetector
	{
		#region Private members

		/// <summary>
		/// The single root entry this detector always reports; individual drives are kept in
		/// _subdevices instead.
		/// </summary>
		private DVDBDDevice _device;
        private DiscImporterWrapper _discImporter;
        /// <summary>
        /// List of the detected DVD-BD subdevices.
        /// </summary>
        private List<DVDBDSubdevice> _subdevices = new List<DVDBDSubdevice>();

        #endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="DVDBDDeviceDetector"/> class.
		/// </summary>
		/// <param name="hook">The hook object for receive windows messages.</param>
		public DVDBDDeviceDetector(Win32Hook hook)
            : base(hook)
        {
			// The GUID string is the fixed device id of the root entry, so it stays the same
			// across runs.
			_device = new DVDBDDevice("DVD / Blu-Ray", "236eb723-9998-4d49-aa07-bae636f3dd91", this);
			_discImporter = new DiscImporterWrapper();
		}

		#region Public Methods

		/// <summary>
		/// Refreshes the list of media devices.
		/// </summary>
		/// <returns>
		/// Returns collection of detected devices.
		/// </returns>		
		public override IEnumerable<MediaDevice> GetDevices()
		{			
			// Only the root entry is returned; drives with discs are reached through
			// GetSubdevices.
			return new MediaDevice[] { _device };
		}

        /// <summary>
        /// Gets dvdbd devices that located on the this.
        /// </summary>
        /// <returns></returns>
        public List<DVDBDSubdevice> GetSubdevices()
        {
            // Returns the live list, not a copy, so callers see later additions and removals made
            // by UpdateDevices.
            return _subdevices;
        }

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
				return Api.Import.DeviceManagement.DeviceType.DVDBluRayRoot;
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Updates the device list.
		/// </summary>
		/// <param name="deviceArrival">Whether a device has been added or removed.</param>
		/// <returns>True if list was changed, otherwise false.</returns>
		protected override bool UpdateDevices(bool deviceArrival)
		{
			// The arrival flag is ignored; every notification rescans all drive letters.
			return UpdateDevices();
		}

		/// <summary>
		/// Method uses for devices status changed notifications from the system.
		/// </summary>
		/// <param name="msg">The specified identifier for the message.</param>
		/// <param name="wParam">Additional message information. The Contents of this parameter depend on the value of the Msg parameter.</param>
		/// <param name="lParam">Additional message information. The Contents of this parameter depend on the value of the Msg parameter.</param>
		/// <returns></returns>
		protected override bool OnDeviceChanging(int msg, IntPtr wParam, IntPtr lParam)
		{			
			// For WM_DEVICECHANGE the wParam carries the DBT event code, so it is cast straight to
			// the action enum.
			DbtHookAction action = (DbtHookAction)(int)wParam;
			if (action == DbtHookAction.DeviceArrival || action == DbtHookAction.DeviceRemoveComplete)
            {
				// Offset 4 is the device-type field that follows the size field in the
				// DEV_BROADCAST header; lParam is only read after the action check above.
				int deviceType = System.Runtime.InteropServices.Marshal.ReadInt32(lParam, 4);
				if (deviceType == Win32Import.DBT_DEVTYP_DEVICEINTERFACE ||
					deviceType == Win32Import.DEV_BROADCAST_VOLUME)
				{
					// The rescan runs on a separate thread so the window message handler returns
					// at once.
					StartDeviceChangedThread(action == DbtHookAction.DeviceArrival);					
				}
			}
			// Returning false leaves the message unhandled, so other handlers on the same hook
			// still receive it.
			return false;
		}

		#endregion

        #region Public Methods

        /// <summary>
        /// Lets other code raise DeviceChanged for this detector without rescanning the drives.
        /// </summary>
        public void FireDivicesChangedEvent()
        {
            RaiseDeviceChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Private Methods

        private bool UpdateDevices()
        {
			// Starts as a copy of the current subdevices; every drive still present is struck off,
			// so whatever remains has gone away.
			List<DVDBDSubdevice> _prevSubdevice = new List<DVDBDSubdevice>();
            _prevSubdevice.AddRange(_subdevices);
            bool isDeviceChanged = false;
            string[] driveLetters = Environment.GetLogicalDrives();
            if (driveLetters == null)
            {
                // With no drive list the current subdevices are kept unchanged and no event is
                // raised.
                return false;
            }

            foreach (string ltr in driveLetters)
            {
                if (Win32Import.GetDriveType(ltr) == Win32Import.DRIVE_CDROM)
                {
                    // Either a DVD-type drive or a disc structure the disc importer recognises
                    // qualifies the drive.
                    if (DriveInfoEx.IsDvdType(ltr) || IsDVDBDStructurePresented(ltr))
                    {
						// Set for every qualifying drive found, even when it is already known, so
						// the event fires on any scan that finds a disc drive.
						isDeviceChanged = true;
						// Driver letter hashcode we use for device id.
						uint id = (uint)ltr.GetHashCode();
						string name = DriveInfoEx.GetDriveName(ltr);

                        // Subdevices are matched by drive path, so a drive keeps its existing
                        // object and only its name is refreshed.
                        DVDBDSubdevice subdevice = IsSubdevicesContains(ltr);
                        if (subdevice != null)
                        {
                            subdevice.Update(name);
                            _prevSubdevice.Remove(subdevice);
                        }
                        else
                        {
                            subdevice = new DVDBDSubdevice(name, id, ltr);
                            _subdevices.Add(subdevice);
                            isDeviceChanged = true;
                        }
                    }
                }
            }
            // Anything left here was not found in this scan; it is removed from the list and
            // disposed.
            foreach (DVDBDSubdevice device in _prevSubdevice)
            {
                _subdevices.Remove(device);
                device.Dispose();
				isDeviceChanged = true;
            }
            if (isDeviceChanged)
            {
				RaiseDeviceChanged(this, EventArgs.Empty);
            }
			return isDeviceChanged;
        }
        /// <summary>
        /// Determines if dvdbd structures is presented in the path.
        /// </summary>
        /// <param name="devicePath"></param>
        /// <returns></returns>
        private bool IsDVDBDStructurePresented(string devicePath)
        {
            // Without a working disc importer, structure detection is skipped and only the
            // drive-type test counts.
            if (!_discImporter.IsValid)
            {
                return false;
            }
            DiskType type = _discImporter.CheckPath(devicePath);
            if (type == DiskType.DiskTypeInvalid)
            {
                return false;
            }
            return true;
        }

        private DVDBDSubdevice IsSubdevicesContains(string deviceName)
        {
            foreach (DVDBDSubdevice device in _subdevices)
            {
                // Exact, case-sensitive match against the path passed to the subdevice
                // constructor.
                if (device.DevicePath.Equals(deviceName))
                {
                    return device;
                }
            }
            return null;
        }

        #endregion
    }
}
