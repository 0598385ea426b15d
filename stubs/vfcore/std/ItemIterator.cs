// Stand-in for the native std type ItemIterator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ItemIterator
	{
	}
}
