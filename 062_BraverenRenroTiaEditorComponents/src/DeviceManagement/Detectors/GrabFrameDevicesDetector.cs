using System;
using System.Collections.Generic;
using System.Linq;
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
    /// Shows one fixed snapshot entry and forwards change events from the capture device detector
    /// so listeners can update it.
    /// </summary>
    public class GrabFrameDevicesDetector : DeviceDetector
    {
		#region Private Members

        private PinnacleDeviceDetector _pinnacleDetector;

        /// <summary>
        /// Devices list contains only one device. It is a placeholder device for frame grabbing.
        /// </summary>
        protected GrabFrameDevice _device;

		#endregion

		#region Public members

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
				return Api.Import.DeviceManagement.DeviceType.GrabFrame;
			}
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pinnacleDetector"></param>
        public GrabFrameDevicesDetector(PinnacleDeviceDetector pinnacleDetector)
		{
            _pinnacleDetector = pinnacleDetector;
            // The subscription is never removed, so the capture device detector keeps this object
            // reachable for as long as it lives.
            _pinnacleDetector.DeviceChanged += OnPinnacleDetector_DeviceChanged;
            // The GUID is the fixed id of the snapshot entry.
            _device = new GrabFrameDevice(LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors.GrabFrameDevicesDetector.Snapshot"), "fa34abd0-8a9b-4c76-8874-a7f7549ad371", this);
		}

        #endregion

        #region Public Methods

        /// <summary>
        /// Refreshes the list of media devices.
        /// </summary>
        /// <returns>Returns collection of detected devices.</returns>		
        public override IEnumerable<MediaDevice> GetDevices()
        {
            return new MediaDevice[] { _device };
        }

        /// <summary>
        /// Get device
        /// </summary>
        /// <returns></returns>
        public List<MediaDevice> GetPinnacleDevices()
        {
            // A copy is taken because the capture device detector returns its live collection.
            return _pinnacleDetector.GetDevices().ToList();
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
            // Refreshing the snapshot entry means rescanning capture devices; the result arrives
            // later through DeviceChanged.
            _pinnacleDetector.Refresh();
        }
        #endregion

        #region Private Methods
        private void OnPinnacleDetector_DeviceChanged(Object sevder, EventArgs e)
        {
            // Raised with this detector as the sender, so listeners see a change here rather than
            // in the capture device detector.
            RaiseDeviceChanged(this, EventArgs.Empty);
        }
        #endregion
    }
}
