// Stand-in for the native std type cx, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct cx
	{
	}
}
