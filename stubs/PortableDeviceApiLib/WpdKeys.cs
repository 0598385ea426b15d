// Stand-in for the property keys, content types and formats of the Windows SDK's PortableDevice.h
// that the stand-in devices report; the values are those of the SDK.
using System;

namespace PortableDeviceApiLib
{
	internal static class WpdKeys
	{
		private static readonly Guid ObjectProperties = new Guid("EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C");
		private static readonly Guid DeviceProperties = new Guid("26D4979A-E643-4626-9E2B-736DC0C92FDC");
		private static readonly Guid Resources = new Guid("E81E79BE-34F0-41BF-B53F-F1A06AE87842");

		public static readonly _tagpropertykey ObjectId = Key(ObjectProperties, 2);
		public static readonly _tagpropertykey ObjectName = Key(ObjectProperties, 4);
		public static readonly _tagpropertykey ObjectFormat = Key(ObjectProperties, 6);
		public static readonly _tagpropertykey ContentType = Key(ObjectProperties, 7);
		public static readonly _tagpropertykey Size = Key(ObjectProperties, 11);
		public static readonly _tagpropertykey OriginalFileName = Key(ObjectProperties, 12);
		public static readonly _tagpropertykey DateModified = Key(ObjectProperties, 19);
		public static readonly _tagpropertykey FriendlyName = Key(DeviceProperties, 12);
		public static readonly _tagpropertykey ResourceDefault = Key(Resources, 0);
		public static readonly _tagpropertykey ResourceThumbnail = Key(new Guid("C7C407BA-98FA-46B5-9960-23FEC124CFDE"), 8);

		public static readonly Guid FunctionalObject = new Guid("99ED0160-17FF-4C44-9D98-1D7A6F941921");
		public static readonly Guid Folder = new Guid("27E2E392-A111-48E0-AB0C-E17705A05F85");
		public static readonly Guid Image = new Guid("EF2107D5-A52A-4243-A26B-62D4176D7603");
		public static readonly Guid Unspecified = new Guid("28D8D31E-249C-454E-AABC-34883168E634");

		public static Guid Format(string extension)
		{
			switch ((extension ?? string.Empty).ToLowerInvariant())
			{
				case ".jpg": case ".jpeg": return FormatGuid(0x3801);
				case ".bmp": return FormatGuid(0x3804);
				case ".gif": return FormatGuid(0x3807);
				case ".png": return FormatGuid(0x380B);
				case ".tif": case ".tiff": return FormatGuid(0x380D);
				default: return FormatGuid(0x3000);
			}
		}

		public static bool IsImage(string extension)
		{
			return Format(extension) != FormatGuid(0x3000);
		}

		private static Guid FormatGuid(int code)
		{
			return new Guid((uint)code << 16, (ushort)0xAE6C, (ushort)0x4804, 0x98, 0xBA, 0xC5, 0x7B, 0x46, 0x96, 0x5F, 0xE7);
		}

		private static _tagpropertykey Key(Guid fmtid, uint pid)
		{
			return new _tagpropertykey { fmtid = fmtid, pid = pid };
		}
	}
}
