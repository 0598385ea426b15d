using System.Collections.Generic;
using System.Text;

using Braveren.AppFramework.InterOp;

using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.RenroTia.EditorComponents.Import.Win32DllImport;
using Braveren.RenroTia.Api.Import.DeviceManagement;

using Braveren.LocalizationTools;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{
	/// <summary>
	/// ScanForMediaDetector for scan for media device.
	/// </summary>
	public class ScanForMediaDetector : DeviceDetector
	{
		#region Private Members

        /// <summary>
        /// Devices list contains only one device. It is a placeholder device for all ScanForMedia
        /// </summary>
        private ScanForMediaDevice _device;

		#endregion

        #region Constructor

        /// <summary>
        /// Structor
        /// </summary>
        /// <param name="volumeDeviceDetector">volumeDeviceDetector</param>
        public ScanForMediaDetector(VolumeDeviceDetector volumeDeviceDetector)
        {
            // The placeholder carries the volume detector, so scanning for media can work through
            // the detected volumes.
            _device = new ScanForMediaDevice(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors.ScanForMediaDetector.Scan For Media"), "ScanForMedia", volumeDeviceDetector);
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
				return Api.Import.DeviceManagement.DeviceType.ImportFromMedia;
			}
		}

		/// <summary>
		/// Refreshes the list of media devices.
		/// </summary>
		/// <returns>Returns collection of detected devices.</returns>
		public override IEnumerable<MediaDevice> GetDevices()
		{
			// Always exactly one fixed entry; it never changes, so Register, UnRegister and
			// Refresh have nothing to do.
			return  new List<MediaDevice> () { _device };
		}
		
		/// <summary>
		/// Registers the class for monitoring the volume systems.
		/// </summary>
		public override void Register()
        {
        }

		/// <summary>
		/// Removes the monitoring the volume systems.
		/// </summary>
		public override void UnRegister()
        {
        }

		/// <summary>
		/// Refreshes devices list.
		/// </summary>
		public override void Refresh()
		{
        }

        #endregion
    }
}
