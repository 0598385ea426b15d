// Stand-in for the native std type StringLess, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct StringLess
	{
	}
}
