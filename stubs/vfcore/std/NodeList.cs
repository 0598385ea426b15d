// Stand-in for the native std type NodeList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct NodeList
	{
	}
}
