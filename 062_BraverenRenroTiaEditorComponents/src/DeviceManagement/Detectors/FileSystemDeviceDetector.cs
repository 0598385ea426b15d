using System.Collections.Generic;

using Braveren.AppFramework.InterOp;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;
using Braveren.RenroTia.EditorComponents.Import.Win32DllImport;
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors
{
	/// <summary>
	/// This class implements the detection of file system devices.
	/// </summary>
	class FileSystemDeviceDetector : VolumeDeviceDetector
    {
		#region Private members

		/// <summary>
        /// Devices list contains only one device. It is a placeholder device for all file system devices.
        /// </summary>
        private FileSystemDevice _device;

        #endregion

        /// <summary>
		/// Creates an instance of the <see cref="FileSystemDeviceDetector"/> class.
		/// </summary>
		/// <param name="hook">The hook object for receive windows messages.</param>
        public FileSystemDeviceDetector(Win32Hook hook) : base(hook)
        {
            // The first argument is a localization key rather than display text; the GUID is the
            // fixed id of this single placeholder entry.
            _device = new FileSystemDevice("Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices.FileSystemDeviceDetector.Local Disk", "1b17b8cc-9439-473c-addf-7934ab066a79", this);
        }

        #region Public Methods

        /// <summary>
        /// Gets the type of the device this detector is detecting.
        /// </summary>
        public override DeviceType DeviceType
        {
            get
            {
                return Api.Import.DeviceManagement.DeviceType.FileSystemRoot;
            }
        }

		/// <summary>
		/// Gets the available media devices.
		/// </summary>
		/// <returns>Returns collection of detected devices.</returns>
		public override IEnumerable<MediaDevice> GetDevices()
		{
			// Always exactly one placeholder entry; individual volumes are not listed by this
			// detector.
			return new List<MediaDevice>() { _device };
		}

		#endregion
	}
}
