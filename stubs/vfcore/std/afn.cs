// Stand-in for the native std type afn, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afn
	{
	}
}
