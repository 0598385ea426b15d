// Stand-in for the native std type SegmentListData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct SegmentListData
	{
	}
}
