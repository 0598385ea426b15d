// Stand-in for the Portable Devices API's content access of a device.
namespace PortableDeviceApiLib
{
	public interface IPortableDeviceContent
	{
		void EnumObjects(uint flags, string parentObjectId, IPortableDeviceValues filter, out IEnumPortableDeviceObjectIDs objectIds);
		void Properties(out IPortableDeviceProperties properties);
		void Transfer(out IPortableDeviceResources resources);
		void Delete(uint options, IPortableDevicePropVariantCollection objectIds, ref IPortableDevicePropVariantCollection results);
	}
}
