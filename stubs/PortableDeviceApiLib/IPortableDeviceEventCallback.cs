// Stand-in for the Portable Devices API's event sink.
namespace PortableDeviceApiLib
{
	public interface IPortableDeviceEventCallback
	{
		void OnEvent(IPortableDeviceValues eventParameters);
	}
}
