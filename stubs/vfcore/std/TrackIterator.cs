// Stand-in for the native std type TrackIterator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct TrackIterator
	{
	}
}
