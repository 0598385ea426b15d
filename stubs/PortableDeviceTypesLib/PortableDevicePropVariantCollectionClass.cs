// Stand-in for the Portable Devices types library's PROPVARIANT collection (object ids to delete).
namespace PortableDeviceTypesLib
{
	public class PortableDevicePropVariantCollectionClass : PortableDeviceApiLib.DevicePropVariantCollection
	{
	}
}
