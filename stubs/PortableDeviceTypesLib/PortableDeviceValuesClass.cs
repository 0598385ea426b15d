// Stand-in for the Portable Devices types library's value set (a client's information, a filter).
namespace PortableDeviceTypesLib
{
	public class PortableDeviceValuesClass : PortableDeviceApiLib.DeviceValues
	{
	}
}
