// Stand-in for the native std type afr, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afr
	{
	}
}
