// Stand-in for the native std type ga, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct ga
	{
	}
}
