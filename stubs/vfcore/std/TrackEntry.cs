// Stand-in for the native std type TrackEntry, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct TrackEntry
	{
	}
}
