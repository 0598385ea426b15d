/*
 * Models plain folders as an import device that offers both media creation and import. Each change
 * reported by the volume detector is passed on through RaiseDeviceChanged, and Refresh only raises
 * this device's own Refreshed event.
 */
using System;

using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors;
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class FileSystemDevice : ImportDevice
    {
        /// <summary>
        /// The detector must not be null; its event keeps a reference to this device for as long as
        /// the detector lives.
        /// </summary>
        public FileSystemDevice( string name, string identifier, VolumeDeviceDetector deviceDetector )
            : base( name, identifier )
        {
            deviceDetector.DeviceChanged += new EventHandler( OnVolumeDeviceDetectorDeviceChanged );
        }

        public event EventHandler Refreshed;
        #region Private Methods

        private void OnVolumeDeviceDetectorDeviceChanged(object sender, EventArgs e)
        {
            RaiseDeviceChanged();
        }

        #endregion
        
        #region ImportDevice Overrides

        public override DeviceGroup Group
        {
            get { return DeviceGroup.AbstractDeviceGroup; }
        }

        public override DeviceType Type
        {
            get { return DeviceType.FileSystem; }
        }

        public override ItemActions[] ItemActions
        {
            get { return new ItemActions[] { Api.Import.DeviceManagement.ItemActions.MediaCreation, Api.Import.DeviceManagement.ItemActions.Import }; }
        }

        public override bool OnlyItemsWorkable
        {
            get { return false; }
        }

        /// <summary>
        /// Raises Refreshed without re-reading anything itself.
        /// </summary>
        public override void Refresh()
        {
            if( Refreshed != null )
                Refreshed( this, EventArgs.Empty );
        }
        #endregion
    }
}
