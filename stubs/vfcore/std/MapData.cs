// Stand-in for the native std type MapData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct MapData
	{
	}
}
