// Stand-in for the native std type aga, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct aga
	{
	}
}
