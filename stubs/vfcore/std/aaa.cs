// Stand-in for the native std type aaa, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct aaa
	{
	}
}
