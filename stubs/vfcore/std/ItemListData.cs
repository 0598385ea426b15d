// Stand-in for the native std type ItemListData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ItemListData
	{
	}
}
