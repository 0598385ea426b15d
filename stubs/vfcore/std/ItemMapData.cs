// Stand-in for the native std type ItemMapData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ItemMapData
	{
	}
}
