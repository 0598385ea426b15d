// Stand-in for the native std type NodeIterator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct NodeIterator
	{
	}
}
