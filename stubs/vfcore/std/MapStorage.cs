// Stand-in for the native std type MapStorage, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct MapStorage
	{
	}
}
