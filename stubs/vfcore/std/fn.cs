// Stand-in for the native std type fn, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fn
	{
	}
}
