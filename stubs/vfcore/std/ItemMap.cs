// Stand-in for the native std type ItemMap, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ItemMap
	{
	}
}
