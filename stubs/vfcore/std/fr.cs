// Stand-in for the native std type fr, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fr
	{
	}
}
