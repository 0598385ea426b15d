// Stand-in for the native std type aep, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct aep
	{
	}
}
