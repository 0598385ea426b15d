// Stand-in for the native std type afq, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afq
	{
	}
}
