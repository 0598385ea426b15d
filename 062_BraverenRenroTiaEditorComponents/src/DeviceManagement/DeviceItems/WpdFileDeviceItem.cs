/*
 * Builds a file entry for one object on a portable device from its WPD property values. It reads
 * the modified date and size, and splits the original file name into a name and an extension. When
 * the name has no extension, it takes one from the object format. Equality is by Identifier, and
 * Transfer passes the stored identifier and a target path to the owning WpdDevice, which copies
 * the file.
 */
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Wpd;
using PortableDeviceApiLib;
using System;
using System.Linq;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.DeviceItems
{
    public class WpdFileDeviceItem : FileDeviceItem
    {
        #region Members

        private String            _parentIdentifier;
        private WpdDevice _wpdDevice;

        #endregion

        #region Constructors

        /// <summary>
        /// Transfer needs the device given here; the other constructor leaves _wpdDevice null.
        /// </summary>
        public WpdFileDeviceItem(WpdDevice device, String identifier, IPortableDeviceValues itemValues, String parentIdentifier)
        {
            _wpdDevice = device;

            try
            {
                String value;
                // The modified date is parsed in the invariant culture using a fixed US-style
                // pattern. Any failure, including a missing property, falls back to today's date.
                itemValues.GetStringValue(ref WpdPropertyKeys.WPD_OBJECT_DATE_MODIFIED, out value);
                System.Globalization.DateTimeFormatInfo format = new System.Globalization.DateTimeFormatInfo();
                // A value with month/day/four-digit year, hour:minute:second and an AM or PM
                // marker parses. A 24-hour value without the marker throws, and the catch below
                // falls back to today.
                _creationDateTime = DateTime.ParseExact(value, "M/d/yyyy h:m:s tt", System.Globalization.CultureInfo.InvariantCulture);

            }
            catch(Exception)
            {
                _creationDateTime = DateTime.Today;
            }

            // Unlike the date, this read sits outside any try block.
            itemValues.GetSignedLargeIntegerValue(ref WpdPropertyKeys.WPD_OBJECT_SIZE, out _itemSize);

            String originalFileName;
            itemValues.GetStringValue(ref WpdPropertyKeys.WPD_OBJECT_ORIGINAL_FILE_NAME, out originalFileName);

            String extension = null;
            // Splits at the last dot: "IMG_01.tar.jpg" gives the name "IMG_01.tar" and the
            // extension ".jpg". "README" keeps the whole name and leaves the extension to the
            // format lookup below.
            Int32 index = originalFileName.LastIndexOf('.');
            if (index == -1)
            {
                _name = originalFileName;
            }
            else
            {
                _name = originalFileName.Substring(0, index);
                extension = originalFileName.Substring(index);
            }

            // Only five image formats map to an extension; any other format leaves the extension
            // null.
            if (extension == null)
            {
                Guid format;
                itemValues.GetGuidValue(ref WpdPropertyKeys.WPD_OBJECT_FORMAT, out format);

                if (WpdDeviceGUIDS.WPD_OBJECT_FORMAT_EXIF.Equals(format))
                    extension = ".JPG";
                else if (WpdDeviceGUIDS.WPD_OBJECT_FORMAT_PNG.Equals(format))
                    extension = ".PNG";
                else if (WpdDeviceGUIDS.WPD_OBJECT_FORMAT_GIF.Equals(format))
                    extension = ".GIF";
                else if (WpdDeviceGUIDS.WPD_OBJECT_FORMAT_TIFF.Equals(format))
                    extension = ".TIFF";
                else if (WpdDeviceGUIDS.WPD_OBJECT_FORMAT_BMP.Equals(format))
                    extension = ".BMP";
            }

            String ext = extension ?? String.Empty;
            // A null extension becomes the empty string and then ".". An extension from the split
            // or the table already has its dot. Example: no dot in the name and an unknown format
            // give _extension ".".
            _extension = ext.Contains(".") ? ext : string.Format(".{0}", ext);

            _identifier = identifier;
            _parentIdentifier = parentIdentifier;
        }

        public WpdFileDeviceItem(String identifier, String parentIdentifier, String name, Int64 itemSize, String extension)
            : base(identifier, name, itemSize, extension)
        {
            _parentIdentifier = parentIdentifier;
        }

        #endregion

        #region Properties

        public WpdDevice Device
        {
            get { return _wpdDevice; }
        }

        public String ParentIdentifier
        {
            get { return _parentIdentifier; }
        }

        public override Api.Import.DeviceManagement.DeviceType DeviceType
        {
            get { return Api.Import.DeviceManagement.DeviceType.Wpd; }
        }

        #endregion

        #region Methods

        #region Override methods

        /// <summary>
        /// Two WPD file items are equal when their Identifier values match; any other object goes
        /// to the base comparison.
        /// </summary>
        public override Boolean Equals(Object obj)
        {
            WpdFileDeviceItem item = obj as WpdFileDeviceItem;
            if (item != null)
                return this.Identifier.Equals(item.Identifier);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return _parentIdentifier.GetHashCode() ^ 
                base.GetHashCode();
        }

        #endregion

        public Boolean Transfer(String filePath)
        {
            // Passes this item's identifier to the device; the boolean result comes straight from
            // WpdDevice.TransferItem.
            return _wpdDevice.TransferItem(_identifier, filePath);
        }

        #endregion
    }
}
