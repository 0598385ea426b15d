// Stand-in for the native std type SegmentList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct SegmentList
	{
	}
}
