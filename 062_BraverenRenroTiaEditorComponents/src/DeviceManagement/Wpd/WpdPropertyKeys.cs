/*
 * Defines the property keys used to read portable device objects, each a pair of a property-group
 * GUID and a property id built by one helper. Three groups share a GUID field, and the thumbnail
 * key carries its own.
 */
using System;
using PortableDeviceApiLib;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Wpd
{
    /// <summary>
    /// Property keys of portable device objects (PortableDevice.h). They are fields, not read-only,
    /// because the API takes them by reference.
    /// </summary>
    public static class WpdPropertyKeys
    {
        /// <summary>
        /// These GUID fields must stay above the key fields. Static initializers run in textual
        /// order, so a key built before its GUID is assigned would read it too early.
        /// </summary>
        private static readonly Guid ObjectProperties = new Guid("EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C");
        private static readonly Guid DeviceProperties = new Guid("26D4979A-E643-4626-9E2B-736DC0C92FDC");
        private static readonly Guid Resources = new Guid("E81E79BE-34F0-41BF-B53F-F1A06AE87842");

        public static _tagpropertykey WPD_OBJECT_ID = Key(ObjectProperties, 2);
        public static _tagpropertykey WPD_OBJECT_NAME = Key(ObjectProperties, 4);
        public static _tagpropertykey WPD_OBJECT_FORMAT = Key(ObjectProperties, 6);
        public static _tagpropertykey WPD_OBJECT_CONTENT_TYPE = Key(ObjectProperties, 7);
        public static _tagpropertykey WPD_OBJECT_SIZE = Key(ObjectProperties, 11);
        public static _tagpropertykey WPD_OBJECT_ORIGINAL_FILE_NAME = Key(ObjectProperties, 12);
        public static _tagpropertykey WPD_OBJECT_DATE_MODIFIED = Key(ObjectProperties, 19);
        public static _tagpropertykey WPD_DEVICE_FRIENDLY_NAME = Key(DeviceProperties, 12);
        public static _tagpropertykey WPD_RESOURCE_DEFAULT = Key(Resources, 0);
        /// <summary>
        /// No other key shares this group's GUID, so it is passed inline rather than kept in a
        /// field.
        /// </summary>
        public static _tagpropertykey WPD_RESOURCE_THUMBNAIL = Key(new Guid("C7C407BA-98FA-46B5-9960-23FEC124CFDE"), 8);

        /// <summary>
        /// Every public key comes from here, so a key differs from the others of its group only by
        /// its pid.
        /// </summary>
        private static _tagpropertykey Key(Guid fmtid, uint pid)
        {
            return new _tagpropertykey { fmtid = fmtid, pid = pid };
        }
    }
}
