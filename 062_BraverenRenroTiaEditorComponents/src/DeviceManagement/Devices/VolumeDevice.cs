/*
 * Represents a drive volume in the import list, told apart by serial number, drive type and drive
 * letter in addition to the display name. The constructor passes an empty identifier to the base.
 * It offers only the Import action and belongs to DeviceGroup.DeviceGroup.
 */
using System;
using Braveren.AppFramework.InterOp;
using Braveren.RenroTia.Api.Import.DeviceManagement;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices
{
    public class VolumeDevice : ImportDevice
    {
        #region Members

        protected UInt32 _serialNumber;
        protected String _driveLetter;
        protected DriveType _driveType;

        #endregion

        #region Properties

        override public Boolean OnlyItemsWorkable
        {
            get { return false; }
        }

        public override DeviceGroup Group
        {
            get { return DeviceGroup.DeviceGroup; }
        }

        public UInt32 SerialNumber
        {
            get { return _serialNumber; }
        }

        public String DriveLetter
        {
            get { return _driveLetter; }
        }

        public DriveType DriveType
        {
            get { return _driveType; }
        }

        public override DeviceType Type
        {
            get { return DeviceType.Volume; }
        }

        public override ItemActions[] ItemActions
        {
            // A new one-element array is built on each read.
            get { return new[] { Api.Import.DeviceManagement.ItemActions.Import }; }
        }

        #endregion

        #region Constructor

        public VolumeDevice(String name, UInt32 serialNumber, DriveType driveType, String driveLetter)
            : base(name, String.Empty)
        {
            _serialNumber = serialNumber;
            _driveType = driveType;
            _driveLetter = driveLetter;
        }

        #endregion

        #region Overrided methods

        public override Boolean Equals(Object obj)
        {
            // Base equality is checked first, so name and identifier must match before serial
            // number, drive type and letter are compared. Example: the same volume under another
            // drive letter counts as a different device.
            if (obj is VolumeDevice && base.Equals(obj) == true)
            {
                VolumeDevice device = obj as VolumeDevice;
                return device._serialNumber == _serialNumber &&
                    device._driveType == _driveType &&
                    device._driveLetter == _driveLetter;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Combines the same fields that Equals compares; _driveLetter must be non-null for
            // hashing.
            return base.GetHashCode() ^ _serialNumber.GetHashCode() ^ _driveType.GetHashCode() ^ _driveLetter.GetHashCode();
        }
        #endregion
    }
}
