// Stand-in for the native std type TrackVectorBase, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct TrackVectorBase
	{
	}
}
