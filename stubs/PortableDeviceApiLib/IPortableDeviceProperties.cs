// Stand-in for the Portable Devices API's property access of a device's objects.
namespace PortableDeviceApiLib
{
	public interface IPortableDeviceProperties
	{
		void GetValues(string objectId, IPortableDeviceKeyCollection keys, out IPortableDeviceValues values);
	}
}
