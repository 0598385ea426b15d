// Stand-in for the native std type SegmentNode, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct SegmentNode
	{
	}
}
