// Stand-in for the native std type fa, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fa
	{
	}
}
