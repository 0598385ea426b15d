// Stand-in for the native std type aeq, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct aeq
	{
	}
}
