// Stand-in for the native std type afs, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct afs
	{
	}
}
