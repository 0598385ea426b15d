// Stand-in for the native std type agk, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct agk
	{
	}
}
