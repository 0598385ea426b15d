// Stand-in for the native std type SegmentAllocator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct SegmentAllocator
	{
	}
}
