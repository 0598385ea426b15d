// Stand-in for the native engine's NetDeviceInfo, which the C++/CLI glue only handles by pointer or passes on.
namespace utils
{
	public struct NetDeviceInfo
	{
	}
}
