// Stand-in for the Portable Devices API's key collection; the stand-in devices always return every key.
namespace PortableDeviceApiLib
{
	public interface IPortableDeviceKeyCollection
	{
	}
}
