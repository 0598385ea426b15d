// Stand-in for the Portable Devices API's device interface.
namespace PortableDeviceApiLib
{
	public interface PortableDevice
	{
		void Open(string deviceId, IPortableDeviceValues clientInformation);
		void Close();
		void Content(out IPortableDeviceContent content);
		void Advise(uint flags, IPortableDeviceEventCallback callback, IPortableDeviceValues parameters, out string cookie);
		void Unadvise(string cookie);
	}
}
