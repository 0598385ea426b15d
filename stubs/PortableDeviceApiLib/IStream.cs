// Stand-in for the Portable Devices API's IStream, the COM stream interface; its objects are also
// System.Runtime.InteropServices.ComTypes.IStream.
using System.Runtime.InteropServices;

namespace PortableDeviceApiLib
{
	[ComImport, Guid("0000000C-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IStream
	{
	}
}
