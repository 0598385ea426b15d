// Stand-in for the native std type PointAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct PointAllocator
	{
	}
}
