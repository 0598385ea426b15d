// Stand-in for the native std type di, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct di
	{
	}
}
