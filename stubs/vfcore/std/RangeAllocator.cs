// Stand-in for the native std type RangeAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct RangeAllocator
	{
	}
}
