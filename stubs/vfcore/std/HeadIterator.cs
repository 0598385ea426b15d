// Stand-in for the native std type HeadIterator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct HeadIterator
	{
	}
}
