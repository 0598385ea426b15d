// Stand-in for the Portable Devices API's IStream; its objects are also System.Runtime.InteropServices.ComTypes.IStream.
namespace PortableDeviceApiLib
{
	public interface IStream
	{
	}
}
