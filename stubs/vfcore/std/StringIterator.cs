// Stand-in for the native std type StringIterator, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StringIterator
	{
	}
}
