// Stand-in for the native std type SegmentIterator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct SegmentIterator
	{
	}
}
