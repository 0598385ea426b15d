// Stand-in for the native std type aft, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct aft
	{
	}
}
