// Stand-in for the native std type cl, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct cl
	{
	}
}
