// Stand-in for the native std type TrackVectorData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct TrackVectorData
	{
	}
}
