// Stand-in for the native std type TreeIterator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct TreeIterator
	{
	}
}
