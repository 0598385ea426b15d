// Stand-in for the native std type HeadNode, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct HeadNode
	{
	}
}
