// Stand-in for the native std type ItemList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ItemList
	{
	}
}
