// Stand-in for the native std type UShortAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct UShortAllocator
	{
	}
}
