// Stand-in for the Portable Devices API's PROPVARIANT collection.
namespace PortableDeviceApiLib
{
	public interface IPortableDevicePropVariantCollection
	{
		void Add(ref tag_inner_PROPVARIANT value);
	}
}
