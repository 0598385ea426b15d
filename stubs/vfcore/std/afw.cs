// Stand-in for the native std type afw, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afw
	{
	}
}
