// Stand-in for the native std type ItemNode, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ItemNode
	{
	}
}
