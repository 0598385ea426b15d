// Stand-in for the native std type agl, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct agl
	{
	}
}
