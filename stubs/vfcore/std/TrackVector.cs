// Stand-in for the native std type TrackVector, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct TrackVector
	{
	}
}
