// Stand-in for the native std type fz, which the C++/CLI glue only handles by pointer.
namespace std
{
	public struct fz
	{
	}
}
