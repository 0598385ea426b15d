// Stand-in for the native std type ItemAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ItemAllocator
	{
	}
}
