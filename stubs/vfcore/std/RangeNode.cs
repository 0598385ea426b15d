// Stand-in for the native std type RangeNode, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct RangeNode
	{
	}
}
