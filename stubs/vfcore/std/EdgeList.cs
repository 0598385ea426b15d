// Stand-in for the native std type EdgeList, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct EdgeList
	{
	}
}
