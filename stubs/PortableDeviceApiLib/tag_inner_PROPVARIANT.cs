// Stand-in for the Portable Devices API's PROPVARIANT; the stand-in devices only pass text values in it.
namespace PortableDeviceApiLib
{
	public struct tag_inner_PROPVARIANT
	{
		public ushort vt;
		public string pwszVal;
	}
}
