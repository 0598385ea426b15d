// Stand-in for the native std type aew, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct aew
	{
	}
}
