// Stand-in for the native std type NodeListData, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct NodeListData
	{
	}
}
