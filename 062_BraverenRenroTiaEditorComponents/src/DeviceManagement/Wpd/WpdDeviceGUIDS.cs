/*
 * Named GUID constants for the content types and object formats a portable device can report for
 * an object. Each value must match the platform's definition exactly for a comparison to succeed.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Wpd
{
    /// <summary>
    /// Content types and object formats of portable device objects (PortableDevice.h).
    /// </summary>
    public static class WpdDeviceGUIDS
    {
        /// <summary>
        /// Declared static readonly because a Guid cannot be a C# const. The values are built once,
        /// when the class is first used.
        /// </summary>
        public static readonly Guid WPD_CONTENT_TYPE_FUNCTIONAL_OBJECT = new Guid("99ED0160-17FF-4C44-9D98-1D7A6F941921");
        public static readonly Guid WPD_CONTENT_TYPE_FOLDER = new Guid("27E2E392-A111-48E0-AB0C-E17705A05F85");
        public static readonly Guid WPD_CONTENT_TYPE_IMAGE = new Guid("EF2107D5-A52A-4243-A26B-62D4176D7603");
        public static readonly Guid WPD_CONTENT_TYPE_UNSPECIFIED = new Guid("28D8D31E-249C-454E-AABC-34883168E634");

        public static readonly Guid WPD_OBJECT_FORMAT_EXIF = new Guid("38010000-AE6C-4804-98BA-C57B46965FE7");
        public static readonly Guid WPD_OBJECT_FORMAT_BMP = new Guid("38040000-AE6C-4804-98BA-C57B46965FE7");
        public static readonly Guid WPD_OBJECT_FORMAT_GIF = new Guid("38070000-AE6C-4804-98BA-C57B46965FE7");
        public static readonly Guid WPD_OBJECT_FORMAT_PNG = new Guid("380B0000-AE6C-4804-98BA-C57B46965FE7");
        public static readonly Guid WPD_OBJECT_FORMAT_TIFF = new Guid("380D0000-AE6C-4804-98BA-C57B46965FE7");
    }
}
