// Stand-in for the native std type DeviceInfoAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct DeviceInfoAllocator
	{
	}
}
